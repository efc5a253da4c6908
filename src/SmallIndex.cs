/// <summary>
/// Reads a one-column table of blob references from a slice of a byte segment, where the column
/// width alone is the row size.
/// </summary>
[Marker]
internal struct SmallIndex
{
    internal readonly int Count;

    private readonly bool blobWide;

    private readonly int blobOffset;

    internal readonly int RowSize;

    internal readonly ByteSegment2 Storage;

    internal SmallIndex(int numRows, int unknown1Len, ByteSegment2 data, int dataOffset)
    {
        Count = numRows;
        blobWide = unknown1Len == 2;
        blobOffset = 0;
        RowSize = blobOffset + unknown1Len;
        Storage = data.Slice(dataOffset, RowSize * numRows);
    }

    internal BlobRef ReadBlobAt(int id)
    {
        // Row ids start at 1, so with width 2, id 3 reads at offset 4.
        int num = (id - 1) * RowSize;
        return BlobRef.amtc(NumberTable.rde(Storage, num + blobOffset, blobWide));
    }
}
