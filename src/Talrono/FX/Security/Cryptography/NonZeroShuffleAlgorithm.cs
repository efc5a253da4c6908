using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Talrono.FX.Security.Cryptography
{
    //
    // Wrapper shuffle algorithm which supresses the occurrence of non-shuffled sequences.
    //

    public sealed class NonZeroShuffleAlgorithm : ShuffleAlgorithm
    {
        ShuffleAlgorithm baseShuffleAlgorithm;

        public NonZeroShuffleAlgorithm(ShuffleAlgorithm baseShuffleAlgorithm)
        {
            if (baseShuffleAlgorithm == null)
                throw new ArgumentNullException("baseShuffleAlgorithm");
            this.baseShuffleAlgorithm = baseShuffleAlgorithm;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (baseShuffleAlgorithm != null)
                {
                    baseShuffleAlgorithm.Dispose();
                    baseShuffleAlgorithm = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// A null base algorithm marks the disposed state.
        /// </summary>
        void CheckObjectState()
        {
            if (baseShuffleAlgorithm == null)
                throw new ObjectDisposedException("NonZeroShuffleAlgorithm");
        }

        public override void InPlaceShuffle<T>(IList<T> list, RandomNumberGenerator rng)
        {
            CheckObjectState();

            // A list of 0 or 1 items can never change order, so such input is left as it is.
            int count = list.Count;
            if (count < 2)
                return;

            // Shuffle the sequence in such a way that sequence has a changed position for at least one of its items.

            for (; ; )
            {
                // Each item is tagged with its original index so any change in order can be
                // detected after shuffling.
                var seq = list.Zip(Enumerable.Range(0, count), (item, i) => new KeyValuePair<Int32, T>(i, item)).ToList();
                baseShuffleAlgorithm.InPlaceShuffle(seq, rng);

                // Shuffles are retried until at least one index moves; the identity permutation is
                // rejected.
                if (!seq.Select((item) => item.Key).SequenceEqual(Enumerable.Range(0, count)))
                {
                    // changed - job is done
                    for (int i = 0; i < count; ++i)
                        list[i] = seq[i].Value;
                    break;
                }
            }
        }
    }
}
