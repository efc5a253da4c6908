/*
 * Wraps another stream and XORs each byte read or written with a key byte taken from a
 * seed-derived mask and the byte's absolute position in the stream, so one transform both encodes
 * and decodes. Length, Position, Seek, SetLength, Flush and the capability flags pass straight to
 * the inner stream. Because the key depends only on position, reading at any offset after a seek
 * decodes correctly. Writes encode into a new buffer and leave the caller's bytes alone, while
 * reads decode in place.
 */
using IO = System.IO;

[Flag((byte)1)]
[ByteData((byte)0)]
sealed class XorStream : StreamAdapter
{
    private readonly int mask;
    private readonly IO::Stream innerStream;
    public XorStream(IO::Stream stream, int seed) { innerStream = stream; mask = seed ^ -559030707; }

    public IO::Stream GetInnerStream() { return innerStream; }

    public override bool CanRead
    { get { return GetInnerStream().CanRead; } }

    public override bool CanSeek
    { get { return GetInnerStream().CanSeek; } }

    public override bool CanWrite
    { get { return GetInnerStream().CanWrite; } }

    public override void Flush()
    { GetInnerStream().Flush(); }

    public override long Length
    { get { return GetInnerStream().Length; } }

    public override long Position
    {
        get { return GetInnerStream().Position; }
        set { GetInnerStream().Position = value; }
    }

    /// <summary>
    /// Only the low byte of mask XOR offset survives the cast, so the key repeats every 256
    /// positions; with a mask low byte of 0x78 at offset 3, the key is 0x7B and 0x41 becomes 0x3A.
    /// </summary>
    private byte Transform(byte value, uint offset) { byte keyByte = (byte)(mask ^ (int)offset); return (byte)(value ^ keyByte); }

    public override void Write2(byte[] buffer, int offset, int count)
    {
        uint position = (uint)((StreamAdapter)this).Position; byte[] encoded = new byte[count]; for (uint i = 0; (long)(ulong)i < count; i++)
            encoded[i] = Transform(buffer[(long)(ulong)i + offset], position + i); GetInnerStream().Write(encoded, 0, count);
    }

    public override int Read2(byte[] buffer, int offset, int count)
    {
        // Position is read before the inner read advances it; only the bytes actually read, from
        // offset onward, are decoded, so a zero-byte read changes nothing.
        uint position = (uint)((StreamAdapter)this).Position; int read = GetInnerStream().Read(buffer, offset, count); for (int end = offset + read, i = offset; i < end; i++)
            buffer[i] = Transform(buffer[i], position++); return read;
    }

    /// <summary>
    /// Origins 0, 1 and 2 map to Begin, Current and End; any other value throws ArgumentException.
    /// </summary>
    public override long Seek2(long offset, int origin)
    {
        IO::SeekOrigin seekOrigin; switch (origin) { case 0:
                seekOrigin = IO::SeekOrigin.Begin; break; case 1:
                seekOrigin = IO::SeekOrigin.Current; break; case 2:
                seekOrigin = IO::SeekOrigin.End; break; default:
                throw new System.ArgumentException(); }

        return GetInnerStream().Seek(offset, seekOrigin);
    }

    public override void SetLength(long value)
    { GetInnerStream().SetLength(value); }
}
