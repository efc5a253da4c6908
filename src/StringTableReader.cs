/*
 * Decodes a string table section into a map from string offset to text. It checks the header and
 * flags, walks the index that follows the string data, and seeks back to read each string.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads string table sections.
/// </summary>
internal static class StringTableReader
{
    public static Dictionary<uint, string> ReadStringTable(BinaryReader reader)
    {
        var header = reader.ReadUInt32();
        if (header != 0xEFFEEFFE)
            throw new Exception(Resources.BAMLUnrecognizedStringTableHeader);

        var flags = reader.ReadUInt32();
        // Passes only flags 1 or 2. For 0, the subtraction wraps to all ones and throws.
        if (((flags - 1) & ~1) != 0)
            throw new Exception(Resources.BAMLStringTableInvalid);

        var stream = reader.BaseStream;

        uint byteLength = reader.ReadUInt32();
        // This is the position right after the length field, where string data starts, and IDs are
        // offsets from here.
        long tableEndPosition = stream.Position;

        // skip the strings and read the number of strings
        stream.Position += byteLength;
        uint count = reader.ReadUInt32();
        var strings = new Dictionary<uint, string>((int)count);

        for (uint i = 0; i < count; i++)
        {
            // ID == offset from the beginning of the string data
            uint id = reader.ReadUInt32();

            if (id != 0)
            {
                long lastPosition = stream.Position;
                // Jumps to the string, then restores the index position so the next ID is read in
                // order.
                stream.Position = tableEndPosition + id;

                strings[id] = BinaryExtensions.ReadNullTerminatedString(reader);

                stream.Position = lastPosition;
            }
        }

        reader.ReadUInt32();
        return strings;
    }
}
