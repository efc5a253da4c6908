/*
 * Lazily yields a stream's lines. Disposing the reader, on completion or early exit, also closes
 * the stream.
 */
using System.Collections.Generic;
using System.IO;

static class TextEnumerables
{
    public static IEnumerable<string> Lines(this Stream stream)
    {
        using StreamReader reader = new StreamReader(stream);
        for (; ; )
        {
            var line = reader.ReadLine();
            if (line == null)
                break;
            yield return line;
        }
    }
}
