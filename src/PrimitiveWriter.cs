/*
 * Writes primitive values, strings and raw bytes to a caller's stream, with positions measured
 * from an optional base offset. Multi-byte integers and floats are built in a shared work buffer
 * and pass through _Write, which reverses them when the reverse flag is set; the constructor sets
 * it, so output is big-endian unless SetReverseBytes(false) is called. Alignment moves the stream
 * position rather than writing filler, so AlignTo and WriteSingle need a seekable stream.
 */
using System;
using System.IO;
using System.Text;

internal sealed class PrimitiveWriter : IDisposable
{
    private Stream _disposableStream;
    private bool _leaveOpen;
    private long _offset;
    private bool _reverseBytes;
    private byte[] _workBuffer = new byte[16];
    private Encoding _encoding = Encoding.UTF8;

    public PrimitiveWriter(Stream inStream, bool baseZero = false, bool leaveOpen = false)
    {
        if (inStream == null) throw new ArgumentNullException("inStream");
        _disposableStream = inStream;
        _leaveOpen = leaveOpen;
        // With baseZero, a stream already at position 100 reports GetPosition() as 0 and
        // SetPosition(8) lands at 108.
        _offset = baseZero ? inStream.Position : 0;
        SetReverseBytes(true);
    }

    public Stream GetStream()
    {
        if (_disposableStream == null)
            throw new ObjectDisposedException(GetType().Name);
        return _disposableStream;
    }

    public bool IsReverseBytes()
    {
        return _reverseBytes;
    }

    public void SetReverseBytes(bool reverse)
    {
        _reverseBytes = reverse;
    }

    public long GetPosition()
    {
        return GetStream().Position - _offset;
    }

    public void SetPosition(long offset)
    {
        GetStream().Position = offset + _offset;
    }

    public long Seek(long offset, SeekOrigin origin)
    {
        // Only Begin is shifted by the base offset; Current and End already refer to the real
        // stream, and the result is made relative again.
        return _disposableStream.Seek(origin == SeekOrigin.Begin ? offset + _offset : offset, origin) - _offset;
    }

    public void WriteInt64(long value)
    {
        // Bytes are filled least significant first; with reversal on, WriteInt64(1) becomes 00 00
        // 00 00 00 00 00 01 on the stream.
        _workBuffer[0] = (byte)value;
        _workBuffer[1] = (byte)(value >> 8);
        _workBuffer[2] = (byte)(value >> 16);
        _workBuffer[3] = (byte)(value >> 24);
        _workBuffer[4] = (byte)(value >> 32);
        _workBuffer[5] = (byte)(value >> 40);
        _workBuffer[6] = (byte)(value >> 48);
        _workBuffer[7] = (byte)(value >> 56);

        _Write(_workBuffer, 0, 8);
    }

    public void WriteUInt64(ulong value)
    {
        _workBuffer[0] = (byte)value;
        _workBuffer[1] = (byte)(value >> 8);
        _workBuffer[2] = (byte)(value >> 16);
        _workBuffer[3] = (byte)(value >> 24);
        _workBuffer[4] = (byte)(value >> 32);
        _workBuffer[5] = (byte)(value >> 40);
        _workBuffer[6] = (byte)(value >> 48);
        _workBuffer[7] = (byte)(value >> 56);

        _Write(_workBuffer, 0, 8);
    }

    public void WriteUInt32(uint value)
    {
        _workBuffer[0] = (byte)value;
        _workBuffer[1] = (byte)(value >> 8);
        _workBuffer[2] = (byte)(value >> 16);
        _workBuffer[3] = (byte)(value >> 24);

        _Write(_workBuffer, 0, 4);
    }

    public void WriteInt32(int value)
    {
        _workBuffer[0] = (byte)value;
        _workBuffer[1] = (byte)(value >> 8);
        _workBuffer[2] = (byte)(value >> 16);
        _workBuffer[3] = (byte)(value >> 24);

        _Write(_workBuffer, 0, 4);
    }

    public void WriteUInt16(ushort value)
    {
        _workBuffer[0] = (byte)value;
        _workBuffer[1] = (byte)(value >> 8);

        _Write(_workBuffer, 0, 2);
    }

    public void WriteInt16(short value)
    {
        _workBuffer[0] = (byte)value;
        _workBuffer[1] = (byte)(value >> 8);

        _Write(_workBuffer, 0, 2);
    }

    public void WriteByte(byte value)
    {
        GetStream().WriteByte(value);
    }

    public void WriteBool(bool value)
    {
        WriteByte(value ? (byte)1 : (byte)0);
    }

    public void WriteSingle(float value)
    {
        // Pads to a 4-byte boundary relative to the base offset before the value is written.
        AlignTo(4);
        using (MemoryStream memStream = new MemoryStream(4))
        using (BinaryWriter writer = new BinaryWriter(memStream))
        {
            // BinaryWriter supplies the float's four bytes, which then get the same reversal as
            // the integer writers.
            writer.Write(value);
            byte[] flt = memStream.ToArray();

            _Write(flt, 0, flt.Length);
        }
    }

    public void WriteString(string string2write)
    {
        // Writes the UTF-8 bytes followed by one zero byte; string bytes are never reversed.
        byte[] bytes = _encoding.GetBytes(string2write);
        WriteBytes(bytes, 0, bytes.Length);
        WriteByte((byte)0);
    }

    public void WritePaddedString(string toWrite, uint align)
    {
        int num3;
        byte[] bytes = _encoding.GetBytes(toWrite);
        num3 = bytes.Length;

        // The length prefix is the encoded byte count, not the character count, and goes through
        // the reversal like any Int32.
        WriteInt32(num3);
        WriteBytes(bytes, 0, bytes.Length);

        if (align > 1)
        {
            // Padding covers only the string bytes, not the prefix: 5 bytes with align 4 gives
            // Align(5, 4) = 8, so 3 zero bytes follow.
            long num2 = Align((long)num3, align);
            if (num2 != num3)
            {
                int count = (int)(num2 - num3);
                for (int i = 0; i < count; i += 1)
                {
                    _workBuffer[i] = 0;
                }
                WriteBytes(_workBuffer, 0, count);
            }
        }
    }

    private static long Align(long value, long align)
    {
        // Rounds up by masking, which is correct only when align is a power of two.
        return (value + align - 1L) & ~(align - 1L);
    }

    public void WriteBytes(byte[] buffer, int offset, int count)
    {
        GetStream().Write(buffer, offset, count);
    }

    private void _Write(byte[] buffer, int offset, int count)
    {
        if (IsReverseBytes())
        {
            Array.Reverse(buffer, offset, count);
        }

        WriteBytes(buffer, offset, count);
    }

    public void AlignTo(int count)
    {
        if (count < 0) throw new ArgumentException();
        if (count == 0) return;
        var offset = GetPosition();
        var wantedOffset = Align(offset, count);
        if (offset != wantedOffset)
        {
            SetPosition(wantedOffset);
        }
    }

    public void Dispose()
    {
        // The field is set to null even when leaveOpen keeps the stream open, so later GetStream
        // calls throw ObjectDisposedException and a second Dispose does nothing.
        if (_disposableStream != null)
        {
            if (!_leaveOpen)
            {
                _disposableStream.Close();
                _disposableStream.Dispose();
            }
            _disposableStream = null;
        }
    }
}
