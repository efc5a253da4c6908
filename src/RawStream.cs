using System;
using System.Security.Cryptography;

/// <summary>
/// A key's raw block transform (no padding added or removed), which
/// <see cref="PaddedCipherTransform"/> wraps; a transform of a public key alone cannot decrypt.
/// </summary>
internal abstract class RawStream : IBlockTransform, IDisposable
{
    public abstract bool IsPublicOnly();

    public abstract int GetBlockSize();

    public abstract int GetKeySize();

    public abstract int Transform(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random);

    public abstract void Dispose();
}
