using System.Collections.Generic;

namespace GarraRel.Utility.Extensions
{
    /// <summary>
    /// Contains extension methods to make working on strings easier.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Determines if this string instance matches any of the strings in the list.
        /// </summary>
        /// <param name="aText">The text it's called on.</param>
        /// <param name="aMatchList">A list of strings that could match this text instance.</param>
        /// <returns>True if the text provided matches any of the items in the matchList.</returns>
        public static bool ContainsAnyOf(this string aText, IList<string> aMatchList)
        {
            // Whole-string equality, not a substring search. String.Equals is ordinal and
            // case-sensitive, so "Foo" does not match "foo". Null entries in the list never match.
            if (aText == null)
            {
                return false;
            }

            if (aMatchList == null || aMatchList.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < aMatchList.Count; i++)
            {
                if (aText.Equals(aMatchList[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Provides a default value in case the text is null or empty.
        /// </summary>
        /// <param name="aText">The text it's called on.</param>
        /// <param name="aDefault">A string that should be used in case the text is null or empty.</param>
        /// <returns>Returns the text if it's valid, otherwise it returns the default.</returns>
        public static string OrDefault(this string aText, string aDefault)
        {
            // Whitespace-only text counts as valid and is returned unchanged.
            if(string.IsNullOrEmpty(aText))
            {
                return aDefault;
            }

            return aText;
        }
    }
}
