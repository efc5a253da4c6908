using System;
using System.Security.Cryptography;

namespace Talrono.FX.Security.Cryptography
{
    /// <summary>
    /// XORs data with an AES key stream whose block at offset n is the encrypted value of
    /// IV + n (a 128-bit big-endian counter).
    /// </summary>
    sealed class CounterModeTransform : IPositionalCryptoTransform
    {
        const Int32 blockSize = 16;

        public CounterModeTransform(Byte[] key, Byte[] iv)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (iv == null)
                throw new ArgumentNullException("iv");
            if (iv.Length != blockSize)
                throw new CryptographicException("The IV must be one block long.");

            this.iv = (Byte[])iv.Clone();
            aes = Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.None;
            blockEncryptor = aes.CreateEncryptor(key, null);
        }

        Aes aes;
        ICryptoTransform blockEncryptor;
        readonly Byte[] iv;
        readonly Byte[] counter = new Byte[blockSize];
        readonly Byte[] keyStream = new Byte[blockSize];
        Int64 keyStreamBlock = -1;
        Int64 position;

        public Int64 Position
        {
            get { return position; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value");
                position = value;
            }
        }

        public Int32 InputBlockSize => blockSize;

        public Int32 OutputBlockSize => blockSize;

        public Boolean CanTransformMultipleBlocks => true;

        public Boolean CanReuseTransform => true;

        public Int32 TransformBlock(Byte[] inputBuffer, Int32 inputOffset, Int32 inputCount, Byte[] outputBuffer, Int32 outputOffset)
        {
            CheckObjectState();

            for (Int32 i = 0; i < inputCount; ++i)
            {
                Int64 block = position / blockSize;
                if (block != keyStreamBlock)
                    ComputeKeyStream(block);
                outputBuffer[outputOffset + i] = (Byte)(inputBuffer[inputOffset + i] ^ keyStream[position % blockSize]);
                ++position;
            }
            return inputCount;
        }

        public Byte[] TransformFinalBlock(Byte[] inputBuffer, Int32 inputOffset, Int32 inputCount)
        {
            var output = new Byte[inputCount];
            TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
            return output;
        }

        void ComputeKeyStream(Int64 block)
        {
            // counter = IV + block, carried from the last byte up.
            UInt64 carry = (UInt64)block;
            for (Int32 i = blockSize - 1; i >= 0; --i)
            {
                carry += iv[i];
                counter[i] = (Byte)carry;
                carry >>= 8;
            }
            blockEncryptor.TransformBlock(counter, 0, blockSize, keyStream, 0);
            keyStreamBlock = block;
        }

        void CheckObjectState()
        {
            if (aes == null)
                throw new ObjectDisposedException("CounterModeTransform");
        }

        public void Dispose()
        {
            if (aes != null)
            {
                blockEncryptor.Dispose();
                aes.Dispose();
                Array.Clear(keyStream, 0, keyStream.Length);
                aes = null;
            }
        }
    }
}
