/*
 * Checks one enum value against listed values by plain equality, not by flag bits; AllOf holds
 * only if every entry is that same value, and it holds for an empty list.
 */
using System;

namespace GarraRel.Utility.Extensions
{
    public static class EnumExtensions
    {
        public static bool AnyOf<T>(this Enum aEnum, params T[] aValues)
        {
            for (int i = 0; i < aValues.Length; i++)
            {
                // object.Equals also compares types, so an int such as 1 never matches an enum
                // value.
                if (object.Equals(aEnum, aValues[i])) return true;
            }
            return false;
        }

        public static bool AllOf<T>(this Enum aEnum, params T[] aValues)
        {
            for (int i = 0; i < aValues.Length; i++)
            {
                if (!object.Equals(aEnum, aValues[i])) return false;
            }
            return true;
        }

        public static bool NoneOf<T>(this Enum aEnum, params T[] aValues)
        {
            return !aEnum.AnyOf(aValues);
        }
    }
}
