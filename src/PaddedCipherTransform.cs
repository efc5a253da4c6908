/*
 * Wraps a RawStream transform and strips padding from its output: the inner transform fills a
 * reusable key-sized buffer, the layout is checked, and the bytes after the first zero separator
 * are copied out.
 */
using System;
using System.Security.Cryptography;

internal sealed class PaddedCipherTransform : IBlockTransform, IDisposable
{
    private RawStream inner;
    private byte[] buffer;
    private readonly int blockSize;
    private readonly int keySize;

    public PaddedCipherTransform(RawStream inner)
    {
        if (inner == null)
        {
            throw new ArgumentNullException();
        }

        if (inner.IsPublicOnly())
        {
            throw new NotSupportedException();
        }

        this.inner = inner;
        // Sized to the full key and reused by every Transform call.
        this.buffer = new byte[inner.GetKeySize()];
        this.blockSize = this.ComputeBlockSize();
        this.keySize = this.ComputeKeySize();
    }

    private int ComputeBlockSize()
    {
        return this.inner.GetBlockSize();
    }

    private int ComputeKeySize()
    {
        // Ten bytes are overhead: the marker, at least eight nonzero padding bytes and the zero
        // separator, so this is the largest payload.
        return this.inner.GetKeySize() - 10;
    }

    public int GetBlockSize()
    {
        return this.blockSize;
    }

    public int GetKeySize()
    {
        return this.keySize;
    }

    public int Transform(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        return this.TransformCore(input, inputOffset, count, output, outputOffset, random);
    }

    private int TransformCore(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        int size = this.inner.GetKeySize();
        byte[] block = this.buffer;
        this.inner.Transform(input, inputOffset, count, block, 0, random);
        byte marker = block[0];
        bool invalid = marker != 0x02;

        // The search starts at index 1 and returns -1 when no zero exists, making start 0 so the
        // check fails. Example: key size 128 and zero at index 20 give start 21 and a 107-byte
        // result.
        int start = FindZero(marker, block, 0, size);
        start++;
        if (invalid | start < 10)
        {
            throw new InvalidOperationException(StringTable4.GetString(-662457836));
        }

        int length = size - start;
        Buffer.BlockCopy(block, start, output, outputOffset, length);
        return length;
    }

    private static int FindZero(byte marker, byte[] data, int offset, int count)
    {
        for (int index = offset + 1; index != offset + count; index++)
        {
            if (data[index] == 0)
            {
                return index;
            }
        }

        return -1;
    }

    public void Dispose()
    {
        // Once inner is cleared, repeat calls do nothing.
        if (this.inner != null)
        {
            this.inner.Dispose();
            this.inner = null;
        }
    }
}
