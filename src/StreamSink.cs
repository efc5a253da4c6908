/*
 * Writes the bytes of an array slice, from its offset, to a wrapped Stream and returns the
 * requested length as the count written.
 */
using System.IO;

internal sealed class StreamSink : Streams.IInputStream
{
    private Stream _stream;

    public StreamSink(Stream stream)
    {
        _stream = stream;
    }

    long Streams.IInputStream.__n39005f292146823535fc8542(ArraySlice<byte> buffer, long length)
    {
        byte[] rawBuffer = buffer.items;
        int offset = buffer.offset;

        long lengthOut = length;

        const int maxBufferLength = int.MaxValue;

        // Stream.Write takes an int count, so larger lengths go out in int.MaxValue-sized chunks
        // before the remainder.
        while (length > maxBufferLength)
        {
            _stream.Write(rawBuffer, offset, maxBufferLength);
            offset += maxBufferLength;
            length -= maxBufferLength;
        }

        if (length > 0)
        {
            _stream.Write(rawBuffer, offset, (int)length);
        }

        return lengthOut;
    }
}
