using System;
using System.IO;

/// <summary>
/// A range of a stream as a byte source. The stream is disposed with the source only when the
/// source owns it.
/// </summary>
sealed class FileByteSource : ByteSource
{
    Stream stream;
    readonly long offset;
    readonly int length;
    readonly bool ownsStream;

    public FileByteSource(Stream stream, long offset, int length, bool ownsStream)
    {
        this.stream = stream ?? throw new ArgumentNullException(nameof(stream));
        this.offset = offset;
        this.length = length;
        this.ownsStream = ownsStream;
    }

    public override AssemblyImage OpenImage()
    {
        if (stream == null)
            throw new ObjectDisposedException(nameof(FileByteSource));
        var bytes = new byte[length];
        stream.Seek(offset, SeekOrigin.Begin);
        int read = 0;
        while (read < length)
        {
            int count = stream.Read(bytes, read, length - read);
            if (count == 0)
                throw new EndOfStreamException();
            read += count;
        }
        return new AssemblyImage(bytes);
    }

    public override void Dispose()
    {
        if (ownsStream && stream != null)
            stream.Dispose();
        stream = null;
    }
}
