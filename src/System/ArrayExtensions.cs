/*
 * Slice copies the first count elements into a new array, and ToEnumerable wraps one item in a
 * one-element array.
 */
using System.Collections.Generic;
using System.Linq;

namespace System
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// The first count elements.
        /// </summary>
        public static T[] Slice<T>(this T[] array, int count)
        {
            // A count past the length gives the whole array, and zero or less gives an empty one.
            return array.Take(count).ToArray();
        }

        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            return new[] {item};
        }
    }
}
