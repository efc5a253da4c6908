/*
 * A read-only window of Offset and Length bytes over an AssemblyImage, with bounds-checked reads,
 * slicing, byte search, stream access and equality by content. The constructor checks that the
 * window fits inside the image. Slice and the read methods check their arguments against the
 * segment's own Length through Validate, then add Offset before reading the image. A null image is
 * allowed only with length zero, and ToArray and AsStream treat that case as empty.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

readonly partial struct ByteSegment : IEquatable<ByteSegment>
{
    public readonly AssemblyImage Buffer;
    public readonly int Offset;
    public readonly int Length;

    /// <summary>
    /// Covers the whole image; a null image gives an empty segment with offset 0 and length 0.
    /// </summary>
    public ByteSegment(AssemblyImage bytes) : this(bytes, 0, bytes?.GetLength() ?? 0) { }

    public ByteSegment(AssemblyImage bytes, int offset, int length)
    {
        if (offset < 0)
            throw new ArgumentOutOfRangeException(StringTable2.GetString(1680986882));

        if (length < 0)
            throw new ArgumentOutOfRangeException(StringTable2.GetString(1680986935));

        if (bytes is null && length > 0)
            throw new ArgumentNullException(StringTable2.GetString(1680986940));

        // The fit check is skipped for a zero length, so an empty segment may sit at any
        // non-negative offset. Example: image length 10, offset 8, length 3 needs 11 bytes, 10 <
        // 11, and throws.
        if (bytes is not null && length != 0 && bytes.GetLength() < offset + length)
            throw new ArgumentOutOfRangeException();

        // The null-forgiving operator only silences the nullable warning; Buffer can still be null
        // when length is zero.
        Buffer = bytes!;
        Offset = offset;
        Length = length;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void Validate(int offset, int length)
    {
        // Widening to ulong keeps the sum from overflowing, and a negative offset or length
        // becomes a huge unsigned value that fails. Example: Length 4, offset 2, length 2 gives 4
        // > 4, false, so it passes; offset -1 becomes 4294967295 and throws.
        if ((ulong)(uint)offset + (uint)length > (uint)Length)
            throw new ArgumentOutOfRangeException(StringTable2.GetString(1680932480));
    }

    /// <summary>
    /// Converts to an array of bytes.
    /// </summary>
    public byte[] ToArray()
    {
        // Buffer is null only with Length 0 (the constructor forbids otherwise, and a default
        // struct has both), so an empty array matches the content.
        return Buffer is not null ?
            ReadBytes(0, Length) :
            [];
    }

    /// <summary>
    /// Returns a sub-array of bytes.
    /// </summary>
    public ByteSegment Slice(int offset, int length)
    {
        Validate(offset, length);
        // Offsets are relative to this segment, so the new offset is this Offset plus the given
        // one; Validate keeps it inside this segment, and the constructor checks it again against
        // the image.
        return new(Buffer, Offset + offset, length);
    }

    /// <summary>
    /// Returns a copy of byte at the specified index.
    /// </summary>
    public byte ReadByte(int index)
    {
        Validate(index, 1);
        return Buffer.ReadByte(Offset + index);
    }

    /// <summary>
    /// Gets a 16-bit unsigned integer at the specified index.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ushort ReadUInt16(int index)
    {
        Validate(index, 16 / 8);
        return Buffer.ReadUInt16(Offset + index);
    }

    /// <summary>
    /// Gets a 32-bit unsigned integer at the specified index.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public uint ReadUInt32(int index)
    {
        Validate(index, 32 / 8);
        return Buffer.ReadUInt32(Offset + index);
    }

    /// <summary>
    /// Converts to an array of bytes.
    /// </summary>
    public byte[] ReadBytes(int offset, int length)
    {
        Validate(offset, length);

        // Returning early keeps a zero-length read from touching Buffer, which may be null for an
        // empty segment.
        if (length == 0)
            return [];

        var result = new byte[length];
        Buffer.ReadInto(Offset + offset, result);
        return result;
    }

    public void ReadInto(int offset, Span<byte> buffer)
    {
        Validate(offset, buffer.Length);
        Buffer.ReadInto(Offset + offset, buffer);
    }

    public int IndexOf(byte value, int startIndex)
    {
        // A length of 0 lets startIndex equal Length, where the search finds nothing and returns
        // -1.
        Validate(startIndex, 0);
        return SearchFrom(value, startIndex);
    }

    public int SearchFrom(byte value, int startIndex)
    {
        // The index returned is relative to the segment start, or -1 when the value does not occur
        // from startIndex to the end.
        for (var i = startIndex; i < Length; i++)
        {
            if (Buffer.ReadByte(Offset + i) == value)
                return i;
        }

        return -1;
    }

    public Stream AsStream()
    {
        if (Buffer is null)
        {
            return new MemoryStream([], false);
        }

        var s = Buffer.OpenStream();

        // When the segment spans the whole image, the image's stream is returned directly;
        // otherwise it is wrapped in a SubStream limited to Offset and Length.
        if (Offset == 0 && Length == Buffer.GetLength())
            return s;

        return new SubStream(s, Offset, Length);
    }

    public override bool Equals(object? values)
    {
        return values is ByteSegment y && Equals(y);
    }

    public bool Equals(ByteSegment values)
    {
        if (Length != values.Length)
            return false;

        // With the same buffer, segments at the same offset are equal, as are two empty ones.
        if (ReferenceEquals(Buffer, values.Buffer) && (Length == 0 || Offset == values.Offset))
            return true;

        // This is reached with equal lengths but a different buffer or offset; if either buffer is
        // null, the segments are reported unequal without comparing bytes.
        if (Buffer is null || values.Buffer is null)
            return false;

        // Bytes are compared one at a time through ReadByte, so segments over different images are
        // equal when their contents match.
        for (var i = 0; i < Length; i++)
        {
            if (ReadByte(i) != values.ReadByte(i))
                return false;
        }

        return true;
    }

    public override int GetHashCode()
    {
        // Hashing only the length stays consistent with content equality, because equal segments
        // always have equal lengths.
        return HashCode.Combine(Length);
    }
}
