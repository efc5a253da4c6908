using System;
using System.Buffers.Binary;
using System.Text;

/// <summary>
/// A read position over a window of an image. Positions are relative to the window's start; every
/// read moves the position past what it read. A view is shared by reference; the copy constructor
/// gives an independent view at the same position.
/// </summary>
sealed class ByteStreamView
{
    readonly AssemblyImage image;
    readonly int start;
    readonly int length;
    int position;

    public ByteStreamView(AssemblyImage image, int start, int length)
    {
        this.image = image ?? throw new ArgumentNullException(nameof(image));
        if (start < 0 || length < 0 || (long)start + length > image.GetLength())
            throw new ArgumentOutOfRangeException(nameof(length));
        this.start = start;
        this.length = length;
    }

    public ByteStreamView(ByteStreamView other)
    {
        image = other.image;
        start = other.start;
        length = other.length;
        position = other.position;
    }

    public int GetPosition()
    {
        return position;
    }

    public void Seek(int offset)
    {
        if (offset < 0 || offset > length)
            throw new BadImageFormatException("An offset lies outside the image.");
        position = offset;
    }

    public void Skip(int count)
    {
        Seek(position + count);
    }

    public void Move(int delta)
    {
        Seek(position + delta);
    }

    /// <summary>
    /// Checks that count bytes are left and gives the image offset of the first; the position moves
    /// past them.
    /// </summary>
    int Take(int count)
    {
        if (count < 0 || position > length - count)
            throw new BadImageFormatException("A read runs past the end of the image.");
        int offset = start + position;
        position += count;
        return offset;
    }

    /// <summary>
    /// The image offset of the byte count bytes past the position, checking that width bytes are
    /// there; the position does not move.
    /// </summary>
    int PeekAt(int count, int width)
    {
        if (count < 0 || position > length - count - width)
            throw new BadImageFormatException("A read runs past the end of the image.");
        return start + position + count;
    }

    public byte ReadByte()
    {
        return image.ReadByte(Take(1));
    }

    public sbyte ReadSByte()
    {
        return (sbyte)ReadByte();
    }

    public bool ReadBoolean()
    {
        return ReadByte() != 0;
    }

    public ushort ReadUInt16()
    {
        return image.ReadUInt16(Take(2));
    }

    public short ReadInt16()
    {
        return (short)ReadUInt16();
    }

    public uint ReadUInt32()
    {
        return image.ReadUInt32(Take(4));
    }

    public int ReadInt32()
    {
        return (int)ReadUInt32();
    }

    public ulong ReadUInt64()
    {
        ulong low = ReadUInt32();
        ulong high = ReadUInt32();
        return high << 32 | low;
    }

    public long ReadInt64()
    {
        return (long)ReadUInt64();
    }

    public float ReadSingle()
    {
        return BitConverter.ToSingle(BitConverter.GetBytes(ReadInt32()), 0);
    }

    public double ReadDouble()
    {
        return BitConverter.Int64BitsToDouble(ReadInt64());
    }

    public byte[] ReadBytes(int count)
    {
        var bytes = new byte[count];
        if (count > 0)
            image.ReadInto(Take(count), bytes);
        return bytes;
    }

    /// <summary>
    /// A table or heap index: 2 or 4 bytes wide.
    /// </summary>
    public int ReadIndex(int size)
    {
        return size == 2 ? ReadUInt16() : ReadInt32();
    }

    /// <summary>
    /// An unsigned compressed integer of one, two or four bytes, high bits first.
    /// </summary>
    public int ReadCompressedInt32()
    {
        byte first = ReadByte();
        if ((first & 0x80) == 0)
            return first;
        if ((first & 0xC0) == 0x80)
            return (first & 0x3F) << 8 | ReadByte();
        if ((first & 0xE0) == 0xC0)
            return (first & 0x1F) << 24 | ReadByte() << 16 | ReadByte() << 8 | ReadByte();
        throw new BadImageFormatException("A compressed integer is malformed.");
    }

    public string ReadNullTerminatedUtf8()
    {
        return Encoding.UTF8.GetString(ReadUntilNull());
    }

    public string ReadNullTerminatedAscii()
    {
        return Encoding.ASCII.GetString(ReadUntilNull());
    }

    byte[] ReadUntilNull()
    {
        int end = position;
        while (end < length && image.ReadByte(start + end) != 0)
            end++;
        byte[] bytes = ReadBytes(end - position);
        if (position < length)
            position++;
        return bytes;
    }

    /// <summary>
    /// Reads count bytes of ASCII text padded with zeros; the text ends at the first zero.
    /// </summary>
    public string ReadFixedAscii(int count)
    {
        byte[] bytes = ReadBytes(count);
        int end = Array.IndexOf(bytes, (byte)0);
        return Encoding.ASCII.GetString(bytes, 0, end < 0 ? count : end);
    }

    /// <summary>
    /// Reads count UTF-16 characters.
    /// </summary>
    public string ReadUtf16(int count)
    {
        return Encoding.Unicode.GetString(ReadBytes(count * 2));
    }

    /// <summary>
    /// The index-th 32-bit value from the position, without moving.
    /// </summary>
    public int PeekInt32(int index)
    {
        return (int)image.ReadUInt32(PeekAt(index * 4, 4));
    }

    /// <summary>
    /// The index-th 16-bit value from the position, without moving.
    /// </summary>
    public ushort PeekUInt16(int index)
    {
        return image.ReadUInt16(PeekAt(index * 2, 2));
    }

    public void SkipInt32s(int count)
    {
        Skip(count * 4);
    }

    public void SkipUInt16s(int count)
    {
        Skip(count * 2);
    }

    public void SkipInt16s(int count)
    {
        Skip(count * 2);
    }
}
