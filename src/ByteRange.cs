/*
 * Describes a window (array, offset, length) over a byte array and hands it out as an
 * ArraySegment, Span, Memory, BlobReader or ByteSink. The copy constructor is the only member that
 * allocates, and it produces an independent buffer starting at offset 0.
 */
using System;

readonly struct ByteRange
{
    /// <summary>
    /// Copies only the viewed bytes, so the result no longer shares storage with the source; a
    /// range whose array is null is rejected.
    /// </summary>
    public ByteRange(ByteRange data)
    {
        if (data.IsNull())
            throw new ArgumentException(StringTable4.airm(-662143999), StringTable4.airm(-662143968));

        var buffer = new byte[data.GetLength()];
        System.Buffer.BlockCopy(data.Array, data.Offset, buffer, 0, data.GetLength());

        Array = buffer;
        Offset = 0;
        m_length = buffer.Length;
    }

    public ByteRange(byte[] buffer, int offset, int count)
    {
        if (count < 0)
            throw new ArgumentOutOfRangeException(StringTable4.airm(-662143939));

        // Buffer and offset are checked only when count is positive, so an empty range may carry a
        // null array or any offset.
        if (count > 0)
        {
            if (buffer == null)
                throw new ArgumentNullException(StringTable4.airm(-662143798));

            if (offset < 0)
                throw new ArgumentOutOfRangeException(StringTable4.airm(-662143801));

            if (offset + count > buffer.Length)
                throw new ArgumentOutOfRangeException();
        }

        Array = buffer;
        Offset = offset;
        m_length = count;
    }

    public int GetLength()
    {
        return m_length;
    }

    public bool IsNull()
    {
        return Array == null;
    }

    public ArraySegment<byte> AsArraySegment()
    {
        return new ArraySegment<byte>(Array, Offset, GetLength());
    }

    public Span<byte> AsSpan()
    {
        return Array.AsSpan(Offset, GetLength());
    }

    public Memory<byte> AsMemory()
    {
        return Array.AsMemory(Offset, GetLength());
    }

    public BlobReader ToReader()
    {
        return BlobReader.pbf((ReadOnlyMemory<byte>)AsMemory());
    }

    public ByteSink ToStream()
    {
        return new ByteSink(this);
    }

    public readonly byte[] Array;

    public readonly int Offset;

    readonly int m_length;
}
