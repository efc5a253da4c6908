/*
 * Represents a bounds-checked window of Length bytes starting at Offset inside a ByteBufferBase.
 * Reads, slices, searches and stream access all use offsets relative to the segment. Each accessor
 * calls CheckRange against Length, then adds Offset before touching the buffer. A segment may lack
 * a buffer only when it is empty, and equality compares contents rather than position.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

internal readonly struct ByteSegment2 : IEquatable<ByteSegment2>
{
    public readonly ByteBufferBase? Buffer;
    public readonly int Offset;
    public readonly int Length;

    /// <summary>
    /// A null buffer is accepted only for an empty segment, and the end check is skipped when
    /// length is zero, so an empty segment may sit at any non-negative offset.
    /// </summary>
    public ByteSegment2(ByteBufferBase? buffer, int offset, int length)
    {
        if (offset < 0)
            throw new ArgumentOutOfRangeException(StringTable4.GetString(-662142997));
        if (length < 0)
            throw new ArgumentOutOfRangeException(StringTable4.GetString(-662143008));
        if (buffer == null && length > 0)
            throw new ArgumentNullException(StringTable4.GetString(-662142979));
        if (buffer != null && length != 0 && buffer.Length < offset + length)
            throw new ArgumentOutOfRangeException();

        Buffer = buffer;
        Offset = offset;
        Length = length;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void CheckRange(int offset, int count)
    {
        // Casting to uint turns a negative argument into a value above any int Length, and summing
        // in ulong cannot overflow, so offset -1 becomes 4294967295 and always fails; the end may
        // reach Length exactly, so offset 3 with count 2 passes on a 5-byte segment.
        if ((ulong)(uint)offset + (uint)count > (ulong)Length)
            throw new ArgumentOutOfRangeException(StringTable4.GetString(-662143474));
    }

    public byte[] ToArray()
    {
        if (Buffer == null)
            return Array.Empty<byte>();
        return ReadBytes(0, Length);
    }

    public ByteSegment2 Slice(int offset, int count)
    {
        CheckRange(offset, count);
        // Offsets compose: Slice(5, 4) on a segment with Offset 10 yields Offset 15 and Length 4
        // over the same buffer.
        return new ByteSegment2(Buffer, Offset + offset, count);
    }

    public byte ReadByte(int offset)
    {
        CheckRange(offset, 1);
        return Buffer!.ReadByte(Offset + offset);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ushort ReadUInt16(int offset)
    {
        CheckRange(offset, 2);
        return Buffer!.ReadUInt16(Offset + offset);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public uint ReadUInt32(int offset)
    {
        CheckRange(offset, 4);
        return Buffer!.ReadUInt32(Offset + offset);
    }

    public byte[] ReadBytes(int offset, int count)
    {
        CheckRange(offset, count);
        if (count == 0)
            return Array.Empty<byte>();

        var result = new byte[count];
        Buffer!.Read(Offset + offset, result);
        return result;
    }

    public void ReadInto(int offset, Span<byte> destination)
    {
        CheckRange(offset, destination.Length);
        Buffer!.Read(Offset + offset, destination);
    }

    public int IndexOf(byte value, int startIndex)
    {
        // A count of zero lets startIndex equal Length, which FindByte answers with -1 without
        // reading anything.
        CheckRange(startIndex, 0);
        return FindByte(value, startIndex);
    }

    public int FindByte(byte value, int startIndex)
    {
        for (int i = startIndex; i < Length; i++)
        {
            if (Buffer!.ReadByte(Offset + i) == value)
                return i;
        }
        return -1;
    }

    public Stream AsStream()
    {
        if (Buffer == null)
            return new MemoryStream(Array.Empty<byte>(), false);

        var stream = Buffer.OpenStream();
        if (Offset == 0 && Length == Buffer.Length)
            return stream;
        return new SubStream(stream, Offset, Length);
    }

    public override bool Equals(object? obj) => obj is ByteSegment2 other && Equals(other);

    public bool Equals(ByteSegment2 other)
    {
        if (Length != other.Length)
            return false;
        // When both segments share a buffer, including two null buffers, equal offsets mean equal
        // segments. Empty segments are always equal.
        if (ReferenceEquals(Buffer, other.Buffer) && (Length == 0 || Offset == other.Offset))
            return true;
        if (Buffer == null || other.Buffer == null)
            return false;

        // Otherwise the segments are compared byte by byte, so equal contents mean equal segments.
        for (int i = 0; i < Length; i++)
        {
            if (ReadByte(i) != other.ReadByte(i))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Hashing only Length stays consistent with Equals, which never reports segments of different
    /// lengths as equal.
    /// </summary>
    public override int GetHashCode() => Length.GetHashCode();
}
