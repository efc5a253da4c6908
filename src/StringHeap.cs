/*
 * Interns strings into a StringTable, where each string's index is its id, and serializes them in
 * a fixed order: a header, the string data, a hash table of string ids, and the entry count.
 * GetSerializedSize adds the same parts as 12 bytes of header, the string data, 4 bytes of bucket
 * count plus 4 per bucket, and 4 bytes of count. The bucket count depends only on the number of
 * entries, through bucketSizes.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class StringHeap : IBinarySerializable
{
    public StringTable strings = new StringTable();

    /// <summary>
    /// GetBucketCount scans these pairs in order and uses the second value of the first pair whose
    /// first value exceeds the entry count.
    /// </summary>
    private static readonly (int, int)[] bucketSizes = new (int, int)[51]
    {
        (0, 1),
        (1, 2),
        (2, 4),
        (4, 7),
        (6, 11),
        (9, 17),
        (13, 26),
        (20, 40),
        (31, 61),
        (46, 92),
        (70, 139),
        (105, 209),
        (157, 314),
        (236, 472),
        (355, 709),
        (532, 1064),
        (799, 1597),
        (1198, 2396),
        (1798, 3595),
        (2697, 5393),
        (4045, 8090),
        (6068, 12136),
        (9103, 18205),
        (13654, 27308),
        (20482, 40963),
        (30723, 61445),
        (46084, 92168),
        (69127, 138253),
        (103690, 207380),
        (155536, 311071),
        (233304, 466607),
        (349956, 699911),
      (524934, 1049867),
        (787401, 1574801),
        (1181101, 2362202),
        (1771652, 3543304),
        (2657479, 5314957),
        (3986218, 7972436),
        (5979328, 11958655),
        (8968992, 17937983),
        (13453488, 26906975),
        (20180232, 40360463),
        (30270348, 60540695),
        (45405522, 90811043),
        (68108283, 136216565),
        (102162424, 204324848),
        (153243637, 306487273),
        (229865455, 459730910),
        (344798183, 689596366),
        (517197275, 1034394550),
        (775795913, 1551591826)
    };

    public int GetStringIndex(string value) => this.strings.Intern(value);

    public int FindStringIndex(string value) => this.strings.GetId(value);

    public string GetStringAt(int index) => this.strings.GetString(index);

    /// <summary>
    /// For 5 entries the first key above 5 is 6, which gives 11 buckets. An entry count of at least
    /// 775795913 throws InvalidOperationException.
    /// </summary>
    private static int GetBucketCount(int input)
    {
        foreach ((int key, int value) in StringHeap.bucketSizes)
        {
            if (key > input)
                return value;
        }
        throw new InvalidOperationException();
    }

    /// <summary>
    /// 4 bytes for the bucket count plus 4 bytes per bucket.
    /// </summary>
    private int GetHashTableSize()
    {
        int num = 4;
        return 4 + num * StringHeap.GetBucketCount(this.strings.CountEntries());
    }

    public int GetSerializedSize() =>
        12 + this.strings.GetSerializedSize() + this.GetHashTableSize() + 4;

    public void WriteTo(BinaryWriter writer)
    {
        long position = writer.BaseStream.Position;
        this.WriteHeader(writer);

        long position2 = writer.BaseStream.Position;
        this.WriteStrings(writer);

        long position3 = writer.BaseStream.Position;
        this.WriteHashTable(writer);

        long position4 = writer.BaseStream.Position;
        this.WriteCount(writer);
    }

    private void WriteHeader(BinaryWriter writer)
    {
        new Version2()
        {
            // Revision carries the byte size of the string data that follows the header.
            Major = -268505090,
            Minor = 1,
            Revision = this.strings.GetSerializedSize()
        }.Write(writer);
    }

    private void WriteStrings(BinaryWriter writer)
    {
        this.strings.WriteTo(writer);
    }

    /// <summary>
    /// Linear probing: each string starts at its hash modulo the bucket count and moves forward,
    /// wrapping, to the first zero slot. With hash 20 and 11 buckets it tries slot 9, then 10, then
    /// 0, and so on.
    /// </summary>
    private void WriteHashTable(BinaryWriter writer)
    {
        int count = StringHeap.GetBucketCount(this.strings.CountEntries());
        writer.Write(count);
        int[] numArray = new int[count];
        foreach (KeyValuePair<string, int> keyValuePair in this.strings)
        {
            int index;
            int num2;
            string key = keyValuePair.Key;
            num2 = keyValuePair.Value;
            uint num3 = NameHasher.Hash(key);
            for (index = 0; index != (int) count; ++index)
            {
                int num4 = (int) (((long) num3 + (long) index) % (long) count);
                // A zero slot counts as empty, so the slot takes the string's id.
                if (numArray[num4] == 0)
                {
                    numArray[num4] = num2;
                    break;
                }
            }
        }
        foreach (int num in numArray)
            writer.Write(num);
    }

    private void WriteCount(BinaryWriter writer) => writer.Write(this.strings.CountEntries());

    /// <summary>
    /// Holds the heap that it hashes keys for.
    /// </summary>
    public sealed class StringHeapItem : IKeyHasher<string>
    {
        private StringHeap heap;

        public StringHeapItem(StringHeap heap) => this.heap = heap;
    }
}
