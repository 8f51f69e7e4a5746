/*
 * Dictionary helpers: a one-line dump of the pairs in enumeration order, and a lookup that falls
 * back to a value the caller gives.
 */
using System.Collections.Generic;
using System.Text;

namespace GarraRel.Utility.Extensions
{
    public static class DictionaryExtensions
    {
        public static string ToValueString<TKey, TValue>(this Dictionary<TKey, TValue> aDictionary)
        {
            if (aDictionary == null)
            {
                return null;
            }

            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            foreach (var pair in aDictionary)
            {
                sb.AppendFormat("{0}: {1}, ", pair.Key, pair.Value);
            }
            // Each pair appends a trailing ", ", so the last two characters are cut; e.g. pairs
            // a→1 and b→2 give "{a: 1, b: 2}", and an empty dictionary gives "{}".
            if (aDictionary.Count > 0)
            {
                sb.Remove(sb.Length - 2, 2);
            }

            sb.Append("}");
            return sb.ToString();
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> aDictionary, TKey aKey, TValue aDefault)
        {
            TValue value;
            if (!aDictionary.TryGetValue(aKey, out value))
            {
                value = aDefault;
            }
            return value;
        }
    }
}
