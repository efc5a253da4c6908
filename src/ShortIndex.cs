/// <summary>
/// Decodes rows of a fixed-width table in a slice of a byte segment: a 2-byte kind, then a value
/// column and a name column of given widths. A Cursor's bewe() gives the 1-based row, so row n
/// starts at (n - 1) * RowSize.
/// </summary>
[Marker]
internal struct ShortIndex
{
    internal readonly int Count;

    private readonly bool valueWide;

    private readonly bool nameWide;

    private readonly int kindOffset;

    private readonly int valueOffset;

    private readonly int nameOffset;

    internal readonly int RowSize;

    internal readonly ByteSegment2 Storage;

    internal ShortIndex(int numRows, int unknown1Len, int unknown2Len, ByteSegment2 data, int dataOffset)
    {
        Count = numRows;
        valueWide = unknown1Len == 2;
        nameWide = unknown2Len == 2;
        kindOffset = 0;
        valueOffset = kindOffset + 2;
        nameOffset = valueOffset + unknown1Len;
        // Example: widths 2 and 4 give valueOffset 2, nameOffset 4 and RowSize 8.
        RowSize = nameOffset + unknown2Len;
        Storage = data.Slice(dataOffset, RowSize * numRows);
    }

    internal Blob2 ReadValueAt(Cursor row)
    {
        int num = (row.bewe() - 1) * RowSize;
        return Blob2.acwn(NumberTable.rdf(Storage, num + valueOffset, valueWide));
    }

    internal ArgumentKind ReadKindAt(Cursor row)
    {
        int num = (row.bewe() - 1) * RowSize;
        // The unsigned 16-bit value is reinterpreted as a signed short before the enum cast, so
        // values above 0x7FFF become negative.
        return (ArgumentKind)(short)Storage.ReadUInt16(num + kindOffset);
    }

    internal GuidRef ReadNameAt(Cursor row)
    {
        int num = (row.bewe() - 1) * RowSize;
        return GuidRef.rct(NumberTable.rdf(Storage, num + nameOffset, nameWide));
    }
}
