using System;
using System.IO;

/// <summary>
/// A read-only window of another stream: the bytes from an offset for a length. Disposing the
/// window disposes the stream under it.
/// </summary>
sealed class SubStream : Stream
{
    readonly Stream stream;
    readonly long offset;
    readonly long length;
    long position;

    public SubStream(Stream stream, long offset, long length)
    {
        this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
        if (offset < 0)
            throw new ArgumentOutOfRangeException(nameof(offset));
        if (length < 0)
            throw new ArgumentOutOfRangeException(nameof(length));
        this.offset = offset;
        this.length = length;
    }

    public override bool CanRead => stream.CanRead;

    public override bool CanSeek => stream.CanSeek;

    public override bool CanWrite => false;

    public override long Length => length;

    public override long Position
    {
        get => position;
        set
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException(nameof(value));
            position = value;
        }
    }

    public override int Read(byte[] buffer, int index, int count)
    {
        long left = length - position;
        if (left <= 0)
            return 0;
        if (count > left)
            count = (int)left;
        stream.Position = offset + position;
        int read = stream.Read(buffer, index, count);
        position += read;
        return read;
    }

    public override long Seek(long delta, SeekOrigin origin)
    {
        long target = origin == SeekOrigin.Begin ? delta : origin == SeekOrigin.Current ? position + delta : length + delta;
        Position = target;
        return position;
    }

    public override void Flush()
    {
    }

    public override void SetLength(long value) => throw new NotSupportedException();

    public override void Write(byte[] buffer, int index, int count) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            stream.Dispose();
        base.Dispose(disposing);
    }
}
