using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// The bytes of an image, read by position. A byte source opens it; disposing it lets the bytes go.
/// </summary>
sealed class AssemblyImage : IDisposable
{
    ReadOnlyMemory<byte> bytes;

    internal AssemblyImage(ReadOnlyMemory<byte> bytes)
    {
        this.bytes = bytes;
    }

    public int GetLength()
    {
        return bytes.Length;
    }

    public byte ReadByte(int offset)
    {
        return bytes.Span[offset];
    }

    public ushort ReadUInt16(int offset)
    {
        return System.Buffers.Binary.BinaryPrimitives.ReadUInt16LittleEndian(bytes.Span.Slice(offset, 2));
    }

    public uint ReadUInt32(int offset)
    {
        return System.Buffers.Binary.BinaryPrimitives.ReadUInt32LittleEndian(bytes.Span.Slice(offset, 4));
    }

    public void ReadInto(int offset, Span<byte> buffer)
    {
        bytes.Span.Slice(offset, buffer.Length).CopyTo(buffer);
    }

    public Stream OpenStream()
    {
        if (MemoryMarshal.TryGetArray(bytes, out ArraySegment<byte> segment))
            return new MemoryStream(segment.Array, segment.Offset, segment.Count, false);
        return new MemoryStream(bytes.ToArray(), false);
    }

    public void Dispose()
    {
        bytes = ReadOnlyMemory<byte>.Empty;
    }
}
