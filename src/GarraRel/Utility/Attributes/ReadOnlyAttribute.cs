/*
 * An empty Unity PropertyAttribute that carries no data and serves only as a field marker.
 */
using UnityEngine;

namespace GarraRel.Utility.Attributes
{
    public class ReadOnlyAttribute : PropertyAttribute
    {
        public ReadOnlyAttribute()
        {
        }
    }
}
