using UnityEngine;

namespace GarraRel.Utility.Attributes
{
    /// <summary>
    /// Use this attribute for EnumFlags variables to create an in-line editor to select multiple flag.
    /// </summary>
    public class MaskFieldAttribute : PropertyAttribute
    {
        /// <summary>
        /// Takes no parameters; any effect comes from a property drawer for this type.
        /// </summary>
        public MaskFieldAttribute()
        {
        }
    }
}
