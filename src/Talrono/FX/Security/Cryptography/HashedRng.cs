using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// Represents a cryptographically good random number generator 
    /// that wraps a base random number generator and a hash algorithm.
    /// </summary>
    public class HashedRng : RandomNumberGenerator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HashedRng"/> class. 
        /// </summary>
        /// <param name="baseRng">Base random number generator.</param>
        /// <param name="hashAlgorithm">Hash algorithm.</param>
        /// <remarks>
        /// Lifetime of the instances specified by baseRng and hashAlgorithm
        /// is controlled by the current instance.
        /// </remarks>
        public HashedRng(RandomNumberGenerator baseRng, HashAlgorithm hashAlgorithm)
            : this(baseRng, true, hashAlgorithm, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HashedRng"/> class. 
        /// </summary>
        /// <param name="baseRng">Base random number generator.</param>
        /// <param name="ownsBaseRng">Whether to dispose the base random number generator on object dispose.</param>
        /// <param name="hashAlgorithm">Hash algorithm.</param>
        /// <param name="ownsHashAlgorithm">Whether to dispose the hash algorithm on object dispose.</param>
        public HashedRng(RandomNumberGenerator baseRng, bool ownsBaseRng, HashAlgorithm hashAlgorithm, bool ownsHashAlgorithm)
        {
            // Both the generator and the hash algorithm are required; ownership flags only decide
            // whether Dispose releases them.
            if (baseRng == null)
                throw new ArgumentNullException("baseRng");
            if (hashAlgorithm == null)
                throw new ArgumentNullException("hashAlgorithm");

            // ComputeHash is called once per block on the same instance, so the transform must be
            // reusable across calls.
            if (!hashAlgorithm.CanReuseTransform)
            {
                throw new ArgumentException(
                    "Hash algorithm cannot be reused.",
                    "hashAlgorithm");
            }

            this.baseRng = baseRng;
            this.ownsBaseRng = ownsBaseRng;

            this.hashAlgorithm = hashAlgorithm;
            this.ownsHashAlgorithm = ownsHashAlgorithm;
        }

        RandomNumberGenerator baseRng;
        bool ownsBaseRng;

        HashAlgorithm hashAlgorithm;
        bool ownsHashAlgorithm;

        /// <summary>
        /// Created lazily on first use and kept, so successive GetBytes calls continue one byte
        /// stream instead of restarting at a block boundary.
        /// </summary>
        IEnumerator<byte> enumerator;

        /// <summary>
        /// Releases all resources used by the <see cref="HashedRng"/> class.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // The enumerator is disposed before the base generator and hash, since it reads
                // from both.
                if (enumerator != null)
                {
                    enumerator.Dispose();
                    enumerator = null;
                }

                if (baseRng != null)
                {
                    if (ownsBaseRng)
                        baseRng.Dispose();
                    baseRng = null;
                }

                if (hashAlgorithm != null)
                {
                    if (ownsHashAlgorithm)
                        hashAlgorithm.Dispose();
                    hashAlgorithm = null;
                }
            }

            base.Dispose(disposing);
        }

        private void CheckObjectState()
        {
            // A null hash algorithm marks the disposed state, because Dispose clears it.
            if (hashAlgorithm == null)
                throw new ObjectDisposedException("HashedRng");
        }

        IEnumerable<Byte> Generate()
        {
            // Algorithm:
            // Repeatedly generate random numbers and hash them.
            CheckObjectState();

            // HashSize is in bits, so the buffer holds that many bytes; for a 256-bit hash, 256
            // random bytes are hashed into a 32-byte digest.
            var buffer = new Byte[hashAlgorithm.HashSize];

            for (; ; )
            {
                // Checked on every block, because the iterator can resume after the instance was
                // disposed.
                CheckObjectState();

                baseRng.GetBytes(buffer);

                // Compute the hash of the random number.
                Byte[] digest = hashAlgorithm.ComputeHash(buffer);

                // Every digest byte is yielded before more input is drawn, so leftover bytes carry
                // into the next request.
                foreach (Byte i in digest)
                    yield return i;
            }
        }

        IEnumerable<Byte> GenerateSequence()
        {
            if (enumerator == null)
                enumerator = Generate().GetEnumerator();

            while (enumerator.MoveNext())
                yield return enumerator.Current;
        }

        /// <summary>
        /// Fills an array of bytes with a cryptographically strong random sequence of values.
        /// </summary>
        public override void GetBytes(Byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            // GetElements fills the array from the shared sequence; bytes not consumed stay in the
            // enumerator for the next call.
            data.GetElements(GenerateSequence());
        }

        /// <summary>
        /// Fills an array of bytes with a cryptographically strong random sequence of non-zero values. 
        /// </summary>
        public override void GetNonZeroBytes(Byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            // NoZeros filters the same shared stream, so zero bytes skipped here are gone from
            // later GetBytes output.
            data.GetElements(GenerateSequence().NoZeros());
        }
    }
}
