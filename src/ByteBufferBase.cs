using System;
using System.IO;

/// <summary>
/// A buffer of bytes read at any position (ByteSegment2 reads its window of one): single bytes,
/// little-endian 16- and 32-bit values, runs of bytes, or the whole as a stream.
/// </summary>
internal abstract class ByteBufferBase
{
    public abstract int Length { get; }

    /// <summary>
    /// Fills the destination with the bytes from the position on.
    /// </summary>
    public abstract void Read(int position, Span<byte> destination);

    /// <summary>
    /// A stream over the whole buffer, from its start.
    /// </summary>
    public abstract Stream OpenStream();

    public byte ReadByte(int position)
    {
        Span<byte> value = stackalloc byte[1];
        Read(position, value);
        return value[0];
    }

    public ushort ReadUInt16(int position)
    {
        Span<byte> value = stackalloc byte[2];
        Read(position, value);
        return (ushort)(value[0] | value[1] << 8);
    }

    public uint ReadUInt32(int position)
    {
        Span<byte> value = stackalloc byte[4];
        Read(position, value);
        return (uint)(value[0] | value[1] << 8 | value[2] << 16 | value[3] << 24);
    }
}
