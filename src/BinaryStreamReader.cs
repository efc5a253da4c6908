#nullable enable

using System;
using System.IO;
using System.Text;

/// <summary>
/// Provides binary read access to a stream.
/// Unlike System.IO.BinaryReader, this binary reader supports stream-relative endianness and reading alignment.
/// </summary>
sealed class BinaryStreamReader : IDisposable
{
    #region Construction / Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="BinaryStreamReader"/> class.
    /// </summary>
    /// <param name="input">Input stream.</param>
    /// <param name="preservePosition">Whether to preserve stream start position.</param>
    /// <param name="leaveOpened">Whether to leave underlying stream opened on reader disposal.</param>
    public BinaryStreamReader(Stream input, bool preservePosition = false, bool leaveOpened = false)
    {
        if (input == null)
            throw new ArgumentNullException(StringTable4.GetString(-661710719));

        this.stream = input;
        this.leaveOpen = leaveOpened;
        // All positions reported or accepted by this reader are relative to basePosition, which is
        // either the stream's position at construction or 0.
        this.basePosition = preservePosition ? input.Position : 0;

        // Reads default to big-endian until SetBigEndian(false) is called.
        SetBigEndian(true);
    }

    #endregion

    #region Data

    Stream? stream;
    bool leaveOpen;
    long basePosition;
    bool bigEndian;
    Encoding encoding = Encoding.UTF8;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the associated stream.
    /// </summary>
    public Stream GetBaseStream()
    {
        if (this.stream == null)
            throw new ObjectDisposedException(StringTable4.GetString(-661710690));
        return this.stream;
    }

    /// <summary>
    /// Gets current reading endianness.
    /// </summary>
    public Boolean IsBigEndian()
    {
        return this.bigEndian;
    }

    /// <summary>
    /// Sets endianness of subsequent reading operations.
    /// </summary>
    /// <param name="bigEndian">
    /// A boolean value indicating whether to use big endian convention.
    /// If <b>true</b> then big endian convention will be used.
    /// Otherwise, if <b>false</b>, little endian convention will be activated.
    /// </param>
    public void SetBigEndian(Boolean bigEndian)
    {
        this.bigEndian = bigEndian;
    }

    /// <summary>
    /// Gets the relative position within the current stream.
    /// </summary>
    public long GetPosition()
    {
        // This throws ObjectDisposedException once the reader has been disposed.
        return this.GetBaseStream().Position - this.basePosition;
    }

    /// <summary>
    /// Sets the relative position within the current stream.
    /// </summary>
    public void SetPosition(long position)
    {
        this.GetBaseStream().Position = position + this.basePosition;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Sets the position within the current stream and returns a new relative position.
    /// </summary>
    /// <param name="offset">A byte offset relative to the origin parameter.</param>
    /// <param name="origin">A value of type SeekOrigin indicating the reference origin.</param>
    /// <returns>A new relative position within the current stream.</returns>
    public long Seek(long offset, SeekOrigin origin)
    {
        return this.stream!.Seek(origin == SeekOrigin.Begin ? offset + this.basePosition : offset, origin) - this.basePosition;
    }

    /// <summary>
    /// Reads an 8-byte signed integer from the current stream and advances the position of the stream by eight bytes.
    /// </summary>
    /// <returns>An 8-byte signed integer read from the current stream.</returns>
    public long ReadInt64()
    {
        // The Decode helpers assemble bytes little-endian, so big-endian input is reversed first.
        // For example, 00 00 00 01 becomes 01 00 00 00 and decodes to 1.
        byte[] buffer = this.ReadBytes(8);

        if (this.IsBigEndian()) // is big endian?
        {
            Array.Reverse(buffer);
        }

        return this.DecodeInt64(buffer);
    }

    /// <summary>
    /// Reads an 8-byte unsigned integer from the current stream and advances the position of the stream by eight bytes.
    /// </summary>
    /// <returns>An 8-byte unsigned integer read from this stream.</returns>
    public ulong ReadUInt64()
    {
        byte[] buffer = this.ReadBytes(8);

        if (this.IsBigEndian()) // is big endian?
        {
            Array.Reverse(buffer);
        }

        return this.DecodeUInt64(buffer);
    }

    /// <summary>
    /// Reads a 4-byte unsigned integer from the current stream and advances the position of the stream by four bytes.
    /// </summary>
    /// <returns>A 4-byte unsigned integer read from this stream.</returns>
    public uint ReadUInt32()
    {
        byte[] buffer = this.ReadBytes(4);

        if (this.IsBigEndian()) // is big endian?
        {
            Array.Reverse(buffer);
        }

        return DecodeUInt32(buffer);
    }

    /// <summary>
    /// Reads a 4-byte signed integer from the current stream.
    /// </summary>
    public int ReadInt32()
    {
        byte[] buffer = this.ReadBytes(4);

        if (this.IsBigEndian()) // is big endian?
        {
            Array.Reverse(buffer);
        }

        return this.DecodeInt32(buffer);
    }

    /// <summary>
    /// Reads a 2-byte unsigned integer from the current stream and advances the position of the stream by two bytes.
    /// </summary>
    /// <returns>A 2-byte unsigned integer read from this stream.</returns>
    public ushort ReadUInt16()
    {
        byte[] buffer = this.ReadBytes(2);

        if (this.IsBigEndian()) // is big endian?
        {
            Array.Reverse(buffer);
        }

        return this.DecodeUInt16(buffer);
    }

    /// <summary>
    /// Reads a 2-byte signed integer from the current stream and advances the position of the stream by two bytes.
    /// </summary>
    /// <returns>A 2-byte signed integer read from the current stream.</returns>
    public short ReadInt16()
    {
        byte[] buffer = this.ReadBytes(2);

        if (this.IsBigEndian()) // is big endian?
        {
            Array.Reverse(buffer);
        }

        return this.DecodeInt16(buffer);
    }

    /// <summary>
    /// Reads a byte from the stream and advances the position within the stream by one byte.
    /// </summary>
    public byte ReadByte2()
    {
        int value = this.GetBaseStream().ReadByte();

        if (value == -1)
            throw new EndOfStreamException();

        return (byte)value;
    }

    /// <summary>
    /// Reads a character from the stream.
    /// </summary>
    public char ReadChar()
    {
        return (char)this.ReadByte2();
    }

    /// <summary>
    /// Reads a boolean value from the stream.
    /// </summary>
    public Boolean ReadBoolean()
    {
        return this.ReadByte2() != 0;
    }

    /// <summary>
    /// Reads a floating point value from the stream.
    /// </summary>
    /// <returns>Floating point value.</returns>
    public float ReadSingle()
    {
        // Only this reader pads before a float: the position moves to the next multiple of 4
        // relative to basePosition.
        this.AlignTo(4);

        var data = this.ReadBytes(4);

        if (IsBigEndian()) // is big endian?
        {
            Array.Reverse(data);
        }

        // BinaryReader always decodes little-endian, so the bytes, already put into little-endian
        // order above, give the correct value.
        using (MemoryStream stream = new MemoryStream(data, false))
        using (BinaryReader reader = new BinaryReader(stream))
        {
            return reader.ReadSingle();
        }
    }

    /// <summary>
    /// Reads a zero-terminated string from the stream.
    /// </summary>
    /// <returns>A zero-terminated string.</returns>
    public string ReadCString()
    {
        // First pass: scan to the terminator to learn the length. The position difference is the
        // same whether measured absolutely or relatively.
        long streamPos = this.stream!.Position;

        while (this.ReadByte2() != 0)
            ; // NO BODY

        // The minus one drops the terminator, so an immediately terminated string reads 0 bytes
        // and returns an empty string.
        int count = (int)(this.stream.Position - streamPos) - 1;

        // Rewind and read the payload, then consume the terminator so the stream ends just past
        // it. A missing terminator throws EndOfStreamException during the scan.
        this.stream.Position = streamPos;

        byte[] buffer = this.ReadBytes(count);

        this.ReadByte2();

        return this.encoding.GetString(buffer);
    }

    /// <summary>
    /// Reads a prefixed UTF-8 string from the stream.
    /// String is expected to be prefixed with its length represented as a 32-bit unsigned integer.
    /// </summary>
    /// <returns>The string.</returns>
    public String ReadAlignedString(uint alignment)
    {
        // A length of int.MaxValue or more turns negative after the cast and is returned as an
        // empty string, just like 0.
        int length = (int)ReadUInt32();

        if (length <= 0)
            return String.Empty;

        // Padding is measured from the start of the string data, not from the stream position. For
        // example, length 5 with alignment 4 occupies 8 bytes, so 3 padding bytes are skipped.
        int allocatedLength = alignment > 1 ?
            (int)BinaryStreamReader.Align((uint)length, alignment) : length;

        byte[] buffer = this.ReadBytes(length);

        if (allocatedLength > length)
            this.ReadBytes(allocatedLength - length);

        return this.encoding.GetString(buffer);
    }

    /// <summary>
    /// This rounds up with a bit mask, which is correct only when alignment is a power of two; 13
    /// with alignment 8 gives 16.
    /// </summary>
    static uint Align(uint position, uint alignment)
    {
        return (position + alignment - 1) & ~(alignment - 1);
    }

    /// <summary>
    /// Reads a specified number of arbitrary bytes from the stream.
    /// </summary>
    /// <param name="length">The number of bytes to read from the stream.</param>
    /// <returns>A byte array that contains the data read from the stream.</returns>
    public byte[] ReadBytes(int length)
    {
        // The buffer is exactly length bytes; a negative length throws when the array is
        // allocated.
        byte[] buffer = new byte[length];

        this.ReadInto(buffer);

        return buffer;
    }

    /// <summary>
    /// Reads a specified array of arbitrary bytes from the stream.
    /// </summary>
    /// <param name="buffer">The array to write the byte data to.</param>
    public void ReadInto(byte[] buffer)
    {
        StreamExtensions3.ReadIntoBuffer(GetBaseStream(), buffer, 0, buffer.Length);
    }

    /// <summary>
    /// Reads a specified number of arbitrary bytes from the stream.
    /// </summary>
    /// <param name="buffer">The array to write the byte data to.</param>
    /// <param name="offset">
    /// The offset in the buffer at which to begin storing the data read from the stream.
    /// </param>
    /// <param name="count">The number of bytes to read.</param>
    public void ReadRangeInto(byte[] buffer, int offset, int count)
    {
        StreamExtensions3.ReadIntoBuffer(GetBaseStream(), buffer, offset, count);
    }

    /// <summary>
    /// Sets position within the current stream to specified alignment.
    /// </summary>
    /// <param name="alignment">
    /// The alignment value.
    /// </param>
    public void AlignTo(int alignment)
    {
        // Alignment 0 is treated as "no alignment"; 1 has the same effect, since every position is
        // divisible by 1.
        if (alignment < 0)
            throw new ArgumentException();
        else if (alignment == 0)
            return;

        long pos = this.GetPosition();
        // For example, a relative position of 5 with alignment 4 gives delta 1, so the position
        // moves to 8. The stream is repositioned rather than read, so no padding bytes are
        // examined.
        long delta = pos % alignment;

        if (delta != 0)
        {
            this.SetPosition(pos + alignment - delta);
        }
    }
    #endregion

    #region Internal Operations

    short DecodeInt16(byte[] buffer)
    {
        var b0 = buffer[0];
        var b1 = buffer[1];
        // Buffers are little-endian here, with buffer[0] as the least significant byte.
        return (short)(b0 | b1 << 8);
    }

    ushort DecodeUInt16(byte[] buffer)
    {
        var b0 = buffer[0];
        var b1 = buffer[1];
        return (ushort)(b0 | b1 << 8);
    }

    int DecodeInt32(byte[] buffer)
    {
        var b0 = buffer[0];
        int v4 = b0;

        var b1 = buffer[1];
        v4 |= b1 << 8;

        var b2 = buffer[2];
        v4 |= b2 << 16;

        var b3 = buffer[3];
        // Shifting the top byte into bit 24 can set the sign bit, which gives the correct
        // two's-complement value for negative numbers.
        v4 |= b3 << 24;

        return v4;
    }

    uint DecodeUInt32(byte[] buffer)
    {
        var b0 = buffer[0];
        int v4 = b0;

        var b1 = buffer[1];
        v4 |= b1 << 8;

        var b2 = buffer[2];
        v4 |= b2 << 16;

        var b3 = buffer[3];
        v4 |= b3 << 24;

        return (uint)v4;
    }

    long DecodeInt64(byte[] buffer)
    {
        var b0 = buffer[0];
        // Both halves are built as unsigned 32-bit values, so OR-ing the low half into the 64-bit
        // result never sign-extends.
        var v4 = (uint)b0;

        var b1 = buffer[1];
        v4 |= (uint)b1 << 8;

        var b2 = buffer[2];
        v4 |= (uint)b2 << 16;

        var b3 = buffer[3];
        v4 |= (uint)b3 << 24;

        var b4 = buffer[4]; ulong v8 = (ulong)(uint)(b4);

        var b5 = buffer[5];
        v8 |= (ulong)(uint)b5 << 8;

        var b6 = buffer[6];
        v8 |= (ulong)(uint)b6 << 16;

        var b7 = buffer[7];
        v8 |= (ulong)(uint)b7 << 24;

        return (long)((v8 << 32) | v4);
    }

    ulong DecodeUInt64(byte[] buffer)
    {
        var b0 = buffer[0];
        var v4 = (uint)b0;

        var b1 = buffer[1];
        v4 |= (uint)b1 << 8;

        var b2 = buffer[2];
        v4 |= (uint)b2 << 16;

        var b3 = buffer[3];
        v4 |= (uint)b3 << 24;

        var b4 = buffer[4];
        ulong v8 = (uint)b4;

        var b5 = buffer[5];
        v8 |= (uint)b5 << 8;

        var b6 = buffer[6];
        v8 |= (uint)b6 << 16;

        var b7 = buffer[7];
        v8 |= (uint)b7 << 24;

        return (v8 << 32) | v4;
    }
    #endregion

    #region IDisposable Implementation

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    public void Dispose()
    {
        // Disposal happens at most once: after the stream reference is cleared, later calls do
        // nothing and stream accessors throw. With leaveOpen set, the stream is only detached, not
        // closed.
        if (this.stream != null)
        {
            if (!this.leaveOpen)
            {
                this.stream.Close();
                this.stream.Dispose();
            }

            this.stream = null;
        }
    }

    #endregion
}
