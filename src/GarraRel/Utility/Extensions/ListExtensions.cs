using System;
using System.Collections;
using System.Collections.Generic;

namespace GarraRel.Utility.Extensions
{
    /// <summary>
    /// Contains extension methods to make working with IList and generic collection types easier.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Safely clear collections.
        /// </summary>
        /// <param name="aList">The list it's called on.</param>
        public static void Clear(this IList aList)
        {
            // An array keeps its length and gets default values, since it cannot shrink. Other
            // lists are emptied.
            if (aList == null)
            {
                return;
            }

            if (aList is Array)
            {
                Array.Clear((Array)aList, 0, aList.Count);
            }
            else
            {
                aList.Clear();
            }
        }

        /// <summary>
        /// Performs a clear, then initializes the items in the list with the provided default value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="aList">The collection calling the extension method.</param>
        /// <param name="aDefaultValue">The value that will be used to populate the collection items.</param>
        public static void Initialize<T>(this IList<T> aList, T aDefaultValue)
        {
            // Size is taken from the current count, so contents are replaced but length kept.
            aList.Initialize(aList.Count, aDefaultValue);
        }

        /// <summary>
        /// Performs a clear, then initializes the items in the list with the provided default value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="aList">The collection calling the extension method.</param>
        /// <param name="aSize">The desired size of the collection. Will remove/add items as necessary to meet the desired size; an array, whose length is fixed, must already have it.</param>
        /// <param name="aDefaultValue">The value that will be used to populate the collection items.</param>
        public static void Initialize<T>(this IList<T> aList, int aSize, T aDefaultValue)
        {
            if (aList == null)
            {
                return;
            }

            if (aList is Array)
            {
                var array = (T[])aList;
                if (aSize != array.Length)
                {
                    throw new ArgumentException("An array cannot be resized.", "aSize");
                }
                for (int i = 0; i < aSize; i++)
                {
                    array[i] = aDefaultValue;
                }
            }
            else
            {
                // Ends with exactly aSize entries. For reference types every entry is the same
                // instance.
                aList.Clear();
                for (int i = 0; i < aSize; i++)
                {
                    aList.Add(aDefaultValue);
                }
            }
        }

        /// <summary>
        /// Create a list without null entries from the provided list.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="aList">The list it's called on.</param>
        /// <returns>A new list without null entries.</returns>
        public static IList<T> NonNulls<T>(this IList<T> aList)
        {
            // Always returns a new list, never null.
            List<T> output = new List<T>();
            if (aList == null)
            {
                return output;
            }

            for (int i = 0; i < aList.Count; ++i)
            {
                if (aList[i] != null)
                {
                    output.Add(aList[i]);
                }
            }
            return output;
        }

        /// <summary>
        /// The same as LINQ's Where extension method.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="aList">The list this is called on.</param>
        /// <param name="aPredicate">The predicate to determine whether to include the entry or not.</param>
        /// <returns>A list of entries that match the predicate.</returns>
        public static IList<T> Where<T>(this IList<T> aList, System.Predicate<T> aPredicate)
        {
            // A null list or predicate gives an empty list, not null.
            List<T> output = new List<T>();
            if (aList == null || aPredicate == null)
            {
                return output;
            }

            for (int i = 0; i < aList.Count; i++)
            {
                if (aPredicate(aList[i]))
                {
                    output.Add(aList[i]);
                }
            }
            return output;
        }

        /// <summary>
        /// The same as LINQ's Where extension method.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="aList">The list this is called on.</param>
        /// <param name="aPredicate">The predicate to determine whether to find.</param>
        /// <returns>A matching entry.</returns>
        public static T Find<T>(this ICollection<T> aList, System.Predicate<T> aPredicate)
        {
            // Returns the first match in enumeration order. A default(T) result cannot be told
            // apart from a stored default value.
            if (aList == null || aPredicate == null)
            {
                return default(T);
            }

            foreach (var item in aList)
            {
                if (aPredicate(item))
                {
                    return item;
                }
            }
            return default(T);
        }

        /// <summary>
        /// The same as LINQ's Any extension method.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="aList">The list this is called on.</param>
        /// <param name="aPredicate">The predicate to determine whether to include the entry or not.</param>
        /// <returns>True if any entry matches the predicate.</returns>
        public static bool Any<T>(this IList<T> aList, System.Predicate<T> aPredicate)
        {
            if (aList == null || aPredicate == null)
            {
                return false;
            }

            for (int i = 0; i < aList.Count; i++)
            {
                if (aPredicate(aList[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Enumerates the list calling the provided Action.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="aList">The list that is being enumerated.</param>
        /// <param name="aAction">The action that will be called for each entry.</param>
        public static void ForEach<T>(this IList<T> aList, Action<T> aAction)
        {
            if (aList == null || aAction == null)
            {
                return;
            }

            // Count is re-read each pass, so items the action appends are also visited.
            for (int i = 0; i < aList.Count; ++i)
            {
                aAction(aList[i]);
            }
        }

        /// <summary>
        /// Project each element of the list into a new form..
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="aList">The list it's called on.</param>
        /// <param name="aSelector">The selection function applied to each element.</param>
        /// <returns>A collection whose elements are the result of invoking the selection function on each element.</returns>
        public static IList<TResult> SelectNonNulls<T, TResult>(this IList<T> aList, Func<T, TResult> aSelector)
        {
            // Results that are null are dropped. For a value-type TResult nothing is dropped.
            List<TResult> output = new List<TResult>();
            if (aList == null || aSelector == null)
            {
                return output;
            }

            for (int i = 0; i < aList.Count; ++i)
            {
                TResult result = aSelector(aList[i]);
                if (result != null)
                {
                    output.Add(result);
                }
            }
            return output;
        }

        /// <summary>
        /// This method allows one to index a collection as if it were infinite, resulting in the collection wrapping around itself.
        /// This means a positive index will loop around after going past the length of the collection, and negative indices will
        /// count up from the back of the list, as opposed to down from the front.
        /// </summary>
        public static int WrapIndex<T>(this IList<T> aList, int aIndex)
        {
            // Example with 5 items: index 12 gives 2. Index -7 gives 5 + (-7 % 5) = 3. Index -5
            // gives 5, which the final modulo turns into 0. An empty list throws
            // DivideByZeroException.
            if (aList == null)
            {
                return -1;
            }

            if (aIndex < 0)
            {
                aIndex = aList.Count + (aIndex % aList.Count);
            }
            return aIndex % aList.Count;
        }

        /// <summary>
        /// Counts the number of elements of a specific type in a collection.
        /// </summary>
        /// <typeparam name="TResult">The specific type of the elements in the collection.</typeparam>
        /// <param name="aList">The list that is being operated on.</param>
        public static int CountOfType<T, TResult>(this IList<T> aList)
        {
            // Null entries never count, since "is" is false for null.
            if (aList == null)
            {
                return 0;
            }

            int count = 0;
            for (int i = 0; i < aList.Count; ++i)
            {
                if (aList[i] is TResult)
                {
                    ++count;
                }
            }

            return count;
        }

        /// <summary>
        /// Returns the first element of the collection or a specified default value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public static T FirstOrDefault<T>(this IList<T> aList, T aDefault)
        {
            // An empty list also returns aDefault.
            if (aList == null)
            {
                return aDefault;
            }

            return aList.Count > 0 ? aList[0] : aDefault;
        }

        /// <summary>
        /// The creator is called only when no first element exists. A null creator falls back to
        /// default(T).
        /// </summary>
        public static T FirstOrDefault<T>(this IList<T> aList, Func<T> aDefaultCreator)
        {
            if (aList == null)
            {
                return aDefaultCreator != null ? aDefaultCreator() : default(T);
            }

            return aList.Count > 0 ? aList[0] : aDefaultCreator != null ? aDefaultCreator() : default(T);
        }

        public static T ElementAt<T>(this IList<T> aList, int aIndex)
        {
            // An out-of-range index or a null list gives default(T).
            return aList.ElementAt(aIndex, default(T));
        }

        public static T ElementAt<T>(this IList<T> aList, int aIndex, T aDefault)
        {
            if (aList == null)
            {
                return aDefault;
            }

            if (aIndex < 0 || aIndex >= aList.Count)
            {
                return aDefault;
            }

            return aList[aIndex];
        }

        /// <summary>
        /// The creator is invoked without a null check.
        /// </summary>
        public static T ElementAt<T>(this IList<T> aList, int aIndex, Func<T> aDefaultCreator)
        {
            if (aList == null)
            {
                return aDefaultCreator();
            }

            if (aIndex < 0 || aIndex >= aList.Count)
            {
                return aDefaultCreator();
            }

            return aList[aIndex];
        }

        public static bool IsNullOrEmpty(this IList aList)
        {
            return aList == null || aList.Count == 0;
        }

        /// <summary>
        /// Removes only the first match. A null list returns default(T) without calling the
        /// predicate.
        /// </summary>
        public static T PopIfExists<T>(this IList<T> aList, Predicate<T> aPredicate)
        {
            if (aList == null)
            {
                return default(T);
            }

            for (int i = 0; i < aList.Count; ++i)
            {
                if (aPredicate(aList[i]))
                {
                    T item = aList[i];
                    aList.RemoveAt(i);
                    return item;
                }
            }

            return default(T);
        }

        /// <summary>
        /// A null list gives null, unlike Cast and Where, which give empty collections.
        /// </summary>
        public static T[] ToArray<T>(this IList<T> aList)
        {
            if (aList == null)
            {
                return null;
            }

            T[] array = new T[aList.Count];
            for (int i = 0; i < aList.Count; i++)
            {
                array[i] = aList[i];
            }
            return array;
        }

        /// <summary>
        /// A null list gives null.
        /// </summary>
        public static List<T> ToList<T>(this IList<T> aList)
        {
            if (aList == null)
            {
                return null;
            }

            return new List<T>(aList);
        }

        /// <summary>
        /// Throws InvalidCastException on an element that is not a T. A null array gives an empty
        /// array.
        /// </summary>
        public static T[] Cast<T>(this Array aList)
        {
            if (aList == null)
            {
                return new T[] { };
            }

            int count = aList.Length;
            var array = new T[count];
            for (int i = 0; i < count; i++)
            {
                array[i] = (T)aList.GetValue(i);
            }
            return array;
        }

        /// <summary>
        /// Throws InvalidCastException on an element that is not a T. A null list gives an empty
        /// list.
        /// </summary>
        public static List<T> Cast<T>(this IList aList)
        {
            if (aList == null)
            {
                return new List<T>();
            }

            int count = aList.Count;
            var list = new List<T>();
            for (int i = 0; i < count; i++)
            {
                list.Add((T)aList[i]);
            }
            return list;
        }

        /// <summary>
        /// This returns a string that contains each item in the list as a string, seperated by a comma and a space, without trailing commas.
        /// e.g. {"1", "foo", "World", "3.5"} becomes: "1, foo, World, 3.5"
        /// </summary>
        /// <param name="aList"></param>
        /// <returns></returns>
        public static string ToLiteralString(this IList aList)
        {
            if (aList == null || aList.Count == 0)
            {
                return string.Empty;
            }

            string output = Convert.ToString(aList[0]);
            for (int i = 1; i < aList.Count; ++i)
            {
                // The separator goes before each later item, so none trails.
                output += ", " + aList[i];
            }
            return output;
        }
    }
}
