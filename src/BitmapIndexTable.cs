/*
 * Parses a binary table made of a header, a run of eight-byte pair records and, when the header's
 * offset field is positive, a bitmap block with its packed values. Read drives the parse in stream
 * order: header, then entries, then bitmap, and each stage checks header fields before it consumes
 * bytes. The bitmap stage also builds a rank index, so any bit position maps straight to its slot
 * in the values array. The rest is record-style plumbing: getters and setters, ToString, value
 * equality over the fields, shallow cloning and deconstruction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

sealed partial class BitmapIndexTable : IEquatable<BitmapIndexTable>
{
    TableHeader2 header;

    PairRecord[] entries;

    /// <summary>
    /// Holds the bits for positions 0 to 4096, 32 per word, with bit i in word i / 32 at bit i %
    /// 32.
    /// </summary>
    readonly int[] bitmapWords;

    /// <summary>
    /// Holds one value per set bit, in ascending bit order.
    /// </summary>
    readonly int[] values;

    /// <summary>
    /// Maps each bit position to its index in values, or to -1 when the bit is clear.
    /// </summary>
    readonly int[] rankIndex;

    public BitmapIndexTable(
        TableHeader2 header,
        PairRecord[] entries,
        int[] bitmapWords,
        int[] values,
        int[] rankIndex)
    {
        this.header = header;
        this.entries = entries;
        this.bitmapWords = bitmapWords;
        this.values = values;
        this.rankIndex = rankIndex;
    }

    /// <summary>
    /// Copies the references, not the arrays, so a clone shares its arrays with the source.
    /// </summary>
    BitmapIndexTable(BitmapIndexTable clone)
    {
        header = clone.header;
        entries = clone.entries;
        bitmapWords = clone.bitmapWords;
        values = clone.values;
        rankIndex = clone.rankIndex;
    }

    Type EqualityContract() => typeof(BitmapIndexTable);

    public TableHeader2 GetHeader() => header;

    public void SetHeader(TableHeader2 value) => header = value;

    public PairRecord[] GetEntries() => entries;

    public void SetEntries(PairRecord[] value) => entries = value;

    public int[] BitmapWords
    {
        get => bitmapWords;
        init => bitmapWords = value;
    }

    public int[] Values
    {
        get => values;
        init => values = value;
    }

    public int[] RankIndex
    {
        get => rankIndex;
        init => rankIndex = value;
    }

    /// <summary>
    /// Steps must run in this order because they consume the stream in sequence. With a zero offset
    /// the three bitmap arrays stay null.
    /// </summary>
    public static BitmapIndexTable Read(BinaryReader reader)
    {
        var header = ReadHeader(reader);

        int[] bitmapWords = null, values = null, rankIndex = null;

        var entries = ReadEntries(header, reader);

        // The header's offset also sets the entry count in ReadEntries, so a positive offset means
        // the table has both entries and a bitmap block.
        if (header.offset > 0)
        {
            (values, bitmapWords, rankIndex) = ReadBitmap(header, reader);
        }

        return new BitmapIndexTable(
            header,
            entries,
            bitmapWords,
            values,
            rankIndex);
    }

    public int GetSignature() => GetHeader().signature;

    public int GetMagic() => GetHeader().flags;

    public int GetDataLength() => GetHeader().offset;

    public int GetFlags() => GetHeader().length;

    static (int[] values, int[] bitmapWords, int[] rankIndex) ReadBitmap(
        TableHeader2 header,
        BinaryReader reader)
    {
        CheckFlags(header);

        // Covers positions 0 through 4096 inclusive, matching the loop bound below.
        const int bitCount = 4097;

        // The loop below reads word 4096 / 32 = 128, so the array needs at least 129 words.
        var bitmapWords = new int[RoundingMath.RoundUp(bitCount, 32, 0) / 32];

        for (var i = 0; i < bitmapWords.Length; i++)
        {
            bitmapWords[i] = reader.ReadInt32();
        }

        var rankIndex = new int[bitCount];

        var rank = 0;

        // Rank counts the set bits seen so far. For example, if only bits 0 and 3 are set,
        // rankIndex[0] = 0, rankIndex[3] = 1 and every other entry is -1. A lookup is therefore
        // values[rankIndex[i]] when rankIndex[i] is not -1.
        for (var i = 0; i <= 4096; i++)
        {
            // i / 32 is at most 128, so the byte cast does not truncate.
            var iInt = (byte)(i / 32);
            var iBit = (byte)(i % 32);

            if ((bitmapWords[iInt] & (1 << iBit)) != 0)
            {
                rankIndex[i] = rank++;
            }
            else
            {
                rankIndex[i] = -1;
            }
        }

        var valueCount = 0;

        // Counts the set bits in every word read, including any bits in the last word above
        // position 4096.
        foreach (var word in bitmapWords)
            valueCount += PopCount((uint)word);

        var values = new int[valueCount];

        // Reads exactly one int per counted bit, straight after the bitmap words.
        for (var i = 0; i < valueCount; i++)
        {
            values[i] = reader.ReadInt32();
        }

        return (values, bitmapWords, rankIndex);
    }

    /// <summary>
    /// Counts set bits in parallel: first in 2-bit fields, then 4-bit, then bytes, and the multiply
    /// sums the four byte counts into the top byte. For example, x = 0b1011 gives 3.
    /// </summary>
    static int PopCount(uint x)
    {
        x -= ((x >> 1) & 0x55555555);
        x = (x & 0x33333333) + ((x >> 2) & 0x33333333);
        x = (((x + (x >> 4)) & 0x0F0F0F0F) * 0x01010101) >> 24;
        return (int)x;
    }

    static PairRecord[] ReadEntries(TableHeader2 header, BinaryReader reader)
    {
        CheckFlags(header);

        // Each entry takes eight bytes, so offset must divide evenly. For example, offset 24 gives
        // three entries and offset 20 throws.
        if (header.offset % 8 != 0)
        {
            throw new Exception(StringTable4.GetString(-662169013));
        }

        var count = header.offset / 8;

        var list = new PairRecord[count];

        for (var i = 0; i < count; i++)
        {
            list[i] = PairRecord.Read(reader);
        }

        return list;
    }

    static TableHeader2 ReadHeader(BinaryReader reader)
    {
        var header = TableHeader2.Read(reader);

        // A header whose signature is not -1 stops the parse before anything else is read.
        if (header.signature != -1)
        {
            throw new Exception(StringTable4.GetString(-662169002));
        }

        return header;
    }

    /// <summary>
    /// Runs before both the entry and the bitmap stages, so a wrong flags value aborts either one.
    /// </summary>
    static void CheckFlags(TableHeader2 x)
    {
        if (x.flags != -248575718)
        {
            throw new Exception(StringTable4.GetString(-662169064));
        }
    }

    /// <summary>
    /// Only sets up the iterator's owner and path; the values come from ValueIterator as the
    /// sequence is enumerated.
    /// </summary>
    public IEnumerable<int> Enumerate(string path)
    {
        var iterator = new ValueIterator(-2);
        iterator.owner = this;
        iterator.path = path;
        return iterator;
    }

    public override string ToString()
    {
        var s = new System.Text.StringBuilder(StringTable4.GetString(-662168894));
        s.Append(StringTable4.GetString(-662413970));
        if (PrintMembers(s))
            s.Append(' ');
        s.Append('}');
        return s.ToString();
    }

    bool PrintMembers(System.Text.StringBuilder builder)
    {
        RuntimeHelpers.EnsureSufficientExecutionStack();

        builder.Append(StringTable4.GetString(-662168873));
        // Arrays and the header are appended as objects, so the output shows their ToString
        // results and not their contents.
        builder.Append((object)GetHeader());
        builder.Append(StringTable4.GetString(-662168858));

        builder.Append((object)GetEntries());
        builder.Append(StringTable4.GetString(-662168945));

        builder.Append((object)BitmapWords);
        builder.Append(StringTable4.GetString(-662168943));

        builder.Append((object)Values);
        builder.Append(StringTable4.GetString(-662168902));

        builder.Append((object)RankIndex);
        builder.Append(StringTable4.GetString(-662168755));

        builder.Append(GetSignature());
        builder.Append(StringTable4.GetString(-662168747));

        builder.Append(GetMagic());
        builder.Append(StringTable4.GetString(-662168712));

        builder.Append(GetDataLength());
        builder.Append(StringTable4.GetString(-662168826));

        builder.Append(GetFlags());
        return true;
    }

    public static bool operator !=(BitmapIndexTable left, BitmapIndexTable right) => !(left == right);

    public static bool operator ==(BitmapIndexTable left, BitmapIndexTable right) => (object)left == right || (left?.Equals(right) ?? false);

    /// <summary>
    /// Combines the type and each field with the multiplier -1521134295. The arrays add
    /// reference-based hashes, in line with Equals.
    /// </summary>
    public override int GetHashCode() => ((((EqualityComparer<Type>.Default.GetHashCode(EqualityContract()) * -1521134295 + EqualityComparer<TableHeader2>.Default.GetHashCode(header)) * -1521134295 + EqualityComparer<PairRecord[]>.Default.GetHashCode(entries)) * -1521134295 + EqualityComparer<int[]>.Default.GetHashCode(bitmapWords)) * -1521134295 + EqualityComparer<int[]>.Default.GetHashCode(values)) * -1521134295 + EqualityComparer<int[]>.Default.GetHashCode(rankIndex);

    public override bool Equals(object obj) => Equals(obj as BitmapIndexTable);

    /// <summary>
    /// EqualityComparer&lt;int[]&gt;.Default compares arrays by reference, so two tables with equal
    /// contents in separate arrays are not equal.
    /// </summary>
    public bool Equals(BitmapIndexTable other) => (object)this == other || (object)other != null && EqualityContract() == other.EqualityContract() && EqualityComparer<TableHeader2>.Default.Equals(header, other.header) && EqualityComparer<PairRecord[]>.Default.Equals(entries, other.entries) && EqualityComparer<int[]>.Default.Equals(bitmapWords, other.bitmapWords) && EqualityComparer<int[]>.Default.Equals(values, other.values) && EqualityComparer<int[]>.Default.Equals(rankIndex, other.rankIndex);

    public BitmapIndexTable Clone() => new BitmapIndexTable(this);

    public void Deconstruct(out TableHeader2 header, out PairRecord[] entries, out int[] bitmapWords, out int[] values, out int[] rankIndex)
    {
        header = GetHeader();
        entries = GetEntries();
        bitmapWords = BitmapWords;
        values = Values;
        rankIndex = RankIndex;
    }
}
