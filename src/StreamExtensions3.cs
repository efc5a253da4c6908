using System;
using System.Buffers;
using System.Diagnostics.CodeAnalysis;
using System.IO;

static class StreamExtensions3
{
    [SuppressMessage("Design", "MA0016:Prefer using collection abstraction instead of implementation")]
    public static byte[] ReadExactly(this Stream @this, int length)
    {
        var result = new byte[length];

        int offset = 0;
        while (offset < length)
        {
            int read = @this.Read(result, offset, length - offset);
            if (read == 0)
            {
                throw new Exception(string.Format(
                    "Buffer contains fewer bytes than the expected {0} bytes.",
                    length));
            }

            offset += read;
        }

        return result;
    }

    /// <summary>
    /// Reads a block of bytes from the stream and writes the data in a given buffer.
    /// Throws an exception if exact number of bytes is not read.
    /// </summary>
    /// <param name="this">Stream.</param>
    /// <param name="buffer">Buffer. When this method returns, the buffer contains the specified byte array with the values between offset and (offset + count - 1) replaced by the bytes read from the current source.</param>
    /// <param name="offset">Index into buffer to read from stream.</param>
    /// <param name="length">Specifies the number of bytes to read from the stream.</param>
    [SuppressMessage("Design", "MA0016:Prefer using collection abstraction instead of implementation")]
    public static void ReadIntoBuffer(this Stream @this, byte[] buffer, int offset, int length)
    {
        int readOffset = 0;
        while (readOffset < length)
        {
            // Bytes land at offset + readOffset, so the caller's buffer must hold offset + length
            // bytes.
            int read = @this.Read(buffer, offset + readOffset, length - readOffset);
            if (read == 0)
                throw new EndOfStreamException(string.Format("Buffer contains fewer bytes than the expected {0} bytes.", length));

            readOffset += read;
        }
    }

    /// <summary>
    /// Reads a block of bytes from the stream and writes them in a given target stream.
    /// The method reads exactly requested number of bytes.
    /// </summary>
    /// <param name="this">Stream to read from.</param>
    /// <param name="target">Target stream. The requested bytes are written to this stream.</param>
    /// <param name="length">The number of bytes to read from the stream and write to the target stream.</param>
    [SuppressMessage("Design", "MA0016:Prefer using collection abstraction instead of implementation")]
    public static void CopyBytes(this Stream @this, Stream target, int length)
    {
        int bufferSize = GetCopyBufferSize(@this);
        // The rented array may be larger than requested; chunkSize starts at its real length.
        byte[] buf = ArrayPool<byte>.Shared.Rent(bufferSize);
        int clearLength = 0;
        try
        {
            int chunkSize = buf.Length;
            while (length > 0)
            {
                if (length < chunkSize)
                    chunkSize = length;

                int read = @this.Read(buf, 0, chunkSize);
                if (read == 0)
                {
                    // Unexpected end of stream.
                    throw new EndOfStreamException();
                }

                // Only the largest prefix ever filled is cleared before returning the array to the
                // shared pool, so copied data does not linger in pooled memory.
                if (read > clearLength)
                    clearLength = read;

                target.Write(buf, 0, read);

                length -= read;
            }
        }
        finally
        {
            Array.Clear(buf, 0, clearLength);
            ArrayPool<byte>.Shared.Return(buf);
        }
    }

    /// <summary>
    /// Caps the buffer at the bytes remaining on seekable streams, e.g. 1000 bytes left gives 1000
    /// instead of 81920; at or past the end it falls back to 1.
    /// </summary>
    static int GetCopyBufferSize(Stream stream)
    {
        const int defaultBufferSize = 81920;

        int bufferSize = defaultBufferSize;

        if (stream.CanSeek)
        {
            long fileSize = stream.Length;
            long filePosition = stream.Position;
            if (fileSize <= filePosition)
            {
                bufferSize = 1;
            }
            else
            {
                long numBytesLeftToRead = fileSize - filePosition;
                if (numBytesLeftToRead > 0)
                    bufferSize = (int)Math.Min(bufferSize, numBytesLeftToRead);
            }
        }

        return bufferSize;
    }
}
