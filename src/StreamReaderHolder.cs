/*
 * Wraps a stream in a BinaryReader kept for the holder's lifetime.
 */
using System.IO;

sealed partial class StreamReaderHolder(Stream stream)
{
    readonly System.IO.BinaryReader _reader = new(stream);
}
