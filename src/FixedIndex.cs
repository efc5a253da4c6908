/// <summary>
/// Describes a fixed-width table in a slice of a byte segment. Each row is a 4-byte key followed by
/// a value column whose wide flag is set only for width 2; for example, width 2 gives RowSize 6.
/// </summary>
[Marker]
internal struct FixedIndex
{
    internal readonly int Count;

    private readonly bool valueWide;

    private readonly int keyOffset;

    private readonly int valueOffset;

    internal readonly int RowSize;

    internal readonly ByteSegment2 Storage;

    internal FixedIndex(int numRows, int unknown1Len, ByteSegment2 data, int dataOffset)
    {
        Count = numRows;
        valueWide = unknown1Len == 2;
        keyOffset = 0;
        valueOffset = keyOffset + 4;
        RowSize = valueOffset + unknown1Len;
        Storage = data.Slice(dataOffset, RowSize * numRows);
    }
}
