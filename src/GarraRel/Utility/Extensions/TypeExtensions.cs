/*
 * Tells whether a Type is one of the built-in integer or floating-point types or decimal, by exact
 * Type comparison.
 */
using System;
using System.Reflection;

namespace GarraRel.Utility.Extensions
{
    public static class TypeExtensions
    {
        public static bool IsNumeric(this Type aType)
        {
            // Only exact matches count: char, bool, enums and Nullable<int> all return false.
            return (aType == typeof(sbyte) ||
                   aType == typeof(byte) ||
                   aType == typeof(short) ||
                   aType == typeof(ushort) ||
                   aType == typeof(int) ||
                   aType == typeof(uint) ||
                   aType == typeof(long) ||
                   aType == typeof(ulong) ||
                   aType == typeof(float) ||
                   aType == typeof(double) ||
                   aType == typeof(decimal));
        }
    }
}
