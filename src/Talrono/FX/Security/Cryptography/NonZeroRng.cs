/*
 * Wraps another random number generator so that both GetBytes and GetNonZeroBytes forward to the
 * base generator's GetNonZeroBytes. A null base field marks a disposed instance.
 */
using System;
using System.Security.Cryptography;

namespace Talrono.FX.Security.Cryptography
{
    //
    // Wrapper RNG which supresses the occurrence of zero value bytes.
    //

    public sealed class NonZeroRng : RandomNumberGenerator
    {
        /// <summary>
        /// Owned by this wrapper and set to null by Dispose; CheckObjectState treats null as
        /// disposed.
        /// </summary>
        RandomNumberGenerator baseRng;

        public NonZeroRng(RandomNumberGenerator baseRng)
        {
            if (baseRng == null)
                throw new ArgumentNullException("baseRng");
            this.baseRng = baseRng;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (baseRng != null)
                {
                    // The base is always disposed here, because this class has no ownership flag.
                    baseRng.Dispose();
                    baseRng = null;
                }
            }

            base.Dispose(disposing);
        }

        private void CheckObjectState()
        {
            if (baseRng == null)
                throw new ObjectDisposedException("NonZeroRng");
        }

        public override void GetBytes(byte[] data)
        {
            CheckObjectState();

            // The non-zero path is used here on purpose, so plain requests also get only non-zero
            // bytes.
            baseRng.GetNonZeroBytes(data);
        }

        public override void GetNonZeroBytes(byte[] data)
        {
            CheckObjectState();

            baseRng.GetNonZeroBytes(data);
        }
    }
}
