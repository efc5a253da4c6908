using System;
using System.Security.Cryptography;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// Provides a thread-safe wrapper for a random number generator.
    /// </summary>
    public sealed class SynchronizedRng : RandomNumberGenerator
    {
        /// <summary>
        /// Private; instances are built only through Wrap, which avoids nesting one wrapper in
        /// another.
        /// </summary>
        SynchronizedRng(RandomNumberGenerator baseRng)
        {
            this.baseRng = baseRng;
        }

        RandomNumberGenerator baseRng;

        /// <summary>
        /// Synchronizes a random number generator wrapping it into thread-safe adapter.
        /// </summary>
        /// <param name="baseRng">Random number generator to synchronize.</param>
        /// <returns>Thread-safe wrapper for a random number generator.</returns>
        public static RandomNumberGenerator Wrap(RandomNumberGenerator baseRng)
        {
            // A null input yields null rather than throwing.
            if (baseRng == null)
                return null;

            // An existing wrapper is returned as it is, so wrapping twice never adds a second
            // lock.
            var synchronized = baseRng as SynchronizedRng;
            if (synchronized != null)
                return synchronized;

            return new SynchronizedRng(baseRng);
        }

        /// <summary>
        /// Releases all resources used by the <see cref="SynchronizedRng"/> class.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (baseRng != null)
                {
                    // The wrapper owns the base generator and releases it along with itself.
                    baseRng.Dispose();
                    baseRng = null;
                }
            }

            base.Dispose(disposing);
        }

        private void CheckObjectState()
        {
            if (baseRng == null)
                throw new ObjectDisposedException("EncryptedRng");
        }

        /// <summary>
        /// Fills an array of bytes with a cryptographically strong random sequence of values. 
        /// </summary>
        /// <param name="data">The array to fill with cryptographically strong random bytes.</param>
        public override void GetBytes(Byte[] data)
        {
            CheckObjectState();

            // Locks on the wrapper itself, so outside code that locks the same instance also
            // blocks generation.
            lock (this)
            {
                baseRng.GetBytes(data);
            }
        }

        /// <summary>
        /// Fills an array of bytes with a cryptographically strong random sequence of non-zero values. 
        /// </summary>
        /// <param name="data">The array to fill with cryptographically strong random bytes.</param>
        public override void GetNonZeroBytes(Byte[] data)
        {
            CheckObjectState();

            lock (this)
            {
                baseRng.GetNonZeroBytes(data);
            }
        }
    }
}
