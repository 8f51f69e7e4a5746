/*
 * Parses and lists enum values. Parse returns default(T) instead of throwing on unknown, null or
 * empty text. GetValues copies every declared value into a typed array through the Array Cast
 * extension.
 */
using GarraRel.Utility.Extensions;
using System;

namespace GarraRel.Utility.Common
{
    public class EnumUtility
    {
        public static T Parse<T>(string aText)
        {
            try
            {
                return (T)System.Enum.Parse(typeof(T), aText);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static T[] GetValues<T>()
            where T : struct
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
