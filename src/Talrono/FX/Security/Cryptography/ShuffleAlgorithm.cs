using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// Represents an algorithm that are able to shuffles the items of a generic sequence
    /// by using a cryptographically good random number generation.
    /// </summary>
    public abstract class ShuffleAlgorithm : IDisposable
    {
        /// <summary>
        /// Shuffles the item positions of a generic list using a specified cryptographically good 
        /// random number generator.
        /// </summary>
        /// <typeparam name="T">Item type.</typeparam>
        /// <param name="list">List of items to shuffle.</param>
        /// <param name="rng">Random number generator.</param>
        public abstract void InPlaceShuffle<T>(IList<T> list, RandomNumberGenerator rng);

        /// <summary>
        /// Initializes a new instance of the <see cref="ShuffleAlgorithm"/> class.
        /// </summary>
        protected ShuffleAlgorithm()
        {
        }

        /// <summary>
        /// Releases all resources used by the current instance of the <see cref="ShuffleAlgorithm"/> class.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // There is no finalizer here, but a subclass may add one; this call skips it once
            // disposal is done.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="ShuffleAlgorithm"/> 
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><b>true</b> to release both managed and unmanaged 
        /// resources; <b>false</b> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Shuffles the item positions of a sequence using the specified random number generator.
        /// </summary>
        /// <typeparam name="T">Item type.</typeparam>
        /// <param name="source">Sequence of items to shuffle.</param>
        /// <param name="rng">Random number generator.</param>
        /// <returns>Shuffled sequence.</returns>
        public virtual IEnumerable<T> Shuffle<T>(IEnumerable<T> source, RandomNumberGenerator rng)
        {
            if (rng == null)
                throw new ArgumentNullException("rng");
            if (source == null)
                throw new ArgumentNullException("source");

            // The source is copied into a new list, so the input sequence is never reordered.
            var list = source.ToList();
            InPlaceShuffle(list, rng);
            return list;
        }

        /// <summary>
        /// Creates an instance of the default implementation of the <see cref="ShuffleAlgorithm"/>.
        /// </summary>
        /// <returns>New instance of the <see cref="ShuffleAlgorithm"/>.</returns>
        public static ShuffleAlgorithm Create()
        {
            // Goes through CryptographyServices with AllegedSecurity rather than constructing
            // FisherYates directly.
            return CryptographyServices.CreateAlgorithm<FisherYates>(
                CryptographySecurityMode.AllegedSecurity);
        }
    }
}
