using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// Provides the byte sequence methods used by the random number generators.
    /// </summary>
    static class SequenceExtensions
    {
        /// <summary>
        /// Fills an array with the first items of a sequence. No more items are drawn than the
        /// array holds, so a shared enumerator behind the sequence keeps the rest.
        /// </summary>
        public static void GetElements<T>(this T[] array, IEnumerable<T> source)
        {
            if (array.Length == 0)
                return;

            int i = 0;
            foreach (T item in source)
            {
                array[i++] = item;
                if (i == array.Length)
                    return;
            }

            throw new InvalidOperationException("The sequence ended before the array was filled.");
        }

        /// <summary>
        /// Skips the zero bytes of a sequence.
        /// </summary>
        public static IEnumerable<Byte> NoZeros(this IEnumerable<Byte> source)
        {
            return source.Where((b) => b != 0);
        }
    }
}
