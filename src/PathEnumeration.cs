/*
 * Streams a text file line by line, opening the reader on first enumeration and closing it when
 * enumeration ends or is disposed.
 */
using System.Collections.Generic;
using System.IO;

static class PathEnumeration
{
    public static IEnumerable<string> ReadLines(string path)
    {
        using (var reader = new StreamReader(path))
        {
            string? line;
            while ((line = reader.ReadLine()) != null)
                yield return line;
        }
    }
}
