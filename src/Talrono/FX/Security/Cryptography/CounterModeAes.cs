using System;
using System.Security.Cryptography;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// Represents the AES block cipher in counter mode: the counter block of each data block is
    /// the IV plus the block offset, so a transform can start at any position of the stream.
    /// </summary>
    public sealed class CounterModeAes : PositionalSymmetricAlgorithm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CounterModeAes"/> class.
        /// </summary>
        public CounterModeAes()
        {
            LegalKeySizesValue = new[] { new KeySizes(128, 256, 64) };
            LegalBlockSizesValue = new[] { new KeySizes(128, 128, 0) };
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            PaddingValue = PaddingMode.None;
        }

        /// <summary>
        /// Generates a random key for the algorithm.
        /// </summary>
        public override void GenerateKey()
        {
            KeyValue = new Byte[KeySizeValue / 8];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(KeyValue);
        }

        /// <summary>
        /// Generates a random initialization vector (IV) for the algorithm.
        /// </summary>
        public override void GenerateIV()
        {
            IVValue = new Byte[BlockSizeValue / 8];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(IVValue);
        }

        /// <inheritdoc />
        protected override IPositionalCryptoTransform CreatePositionalEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new CounterModeTransform(rgbKey, rgbIV);
        }

        /// <inheritdoc />
        protected override IPositionalCryptoTransform CreatePositionalDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            // Counter mode XORs the same key stream both ways.
            return new CounterModeTransform(rgbKey, rgbIV);
        }
    }
}
