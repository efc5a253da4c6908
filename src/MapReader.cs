/*
 * Reads a uint-to-uint map stored as a skipped uint, an entry count, a bitmap of present slots and
 * a bitmap of deleted slots that must be empty, followed by one key/value pair for each present
 * slot.
 */
using System.Collections.Generic;
using System.IO;
using System;

[Flag(1)]
[ByteData(0)]
static class MapReader
{
    public static IDictionary<uint, uint> ReadMap(BinaryReader reader)
    {
        var map = new Dictionary<uint, uint>();

        reader.ReadUInt32();
        uint count = reader.ReadUInt32();

        var present = ReadBitArray(reader);

        var deleted = ReadBitArray(reader);
        if (deleted.Length != 0)
            throw new NotSupportedException();

        count = Math.Min(count, (uint)present.Count);
        for (int i = 0; i < count; i++)
        {
            if (present[i])
            {
                uint key = reader.ReadUInt32();
                uint value = reader.ReadUInt32();

                map[key] = value;
            }
        }

        return map;
    }

    /// <summary>
    /// The prefix is a count of 32-bit words, so a prefix of 2 reads 8 bytes, which makes 64 bits.
    /// </summary>
    static System.Collections.BitArray ReadBitArray(BinaryReader reader) => new System.Collections.BitArray(reader.ReadBytes(reader.ReadInt32() * 4));
}
