using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// Represents the Fisher-Yates shuffle algorithm.
    /// </summary>
    public sealed class FisherYates : ShuffleAlgorithm
    {
        /// <summary>
        /// Shuffles the items of a list in place: each position from the end takes an item
        /// drawn from the positions not yet fixed.
        /// </summary>
        public override void InPlaceShuffle<T>(IList<T> list, RandomNumberGenerator rng)
        {
            if (list == null)
                throw new ArgumentNullException("list");
            if (rng == null)
                throw new ArgumentNullException("rng");

            for (int i = list.Count - 1; i > 0; --i)
            {
                int j = rng.Next(i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }
}
