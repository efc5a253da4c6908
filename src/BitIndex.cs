/// <summary>
/// Reads a fixed-width table from a slice of a byte segment. Each row holds a row-reference column
/// followed by a second column, and the constructor sets both widths. Rows count from 1, so row n
/// starts at (n - 1) * RowSize.
/// </summary>
[Marker]
internal struct BitIndex
{
    internal readonly int Count;

    private readonly bool rowWide;

    private readonly bool timeWide;

    private readonly int rowOffset;

    private readonly int timeOffset;

    internal readonly int RowSize;

    internal readonly ByteSegment2 Storage;

    internal BitIndex(int numRows, bool skipValidation, int unknown1Len, int unknown2Len, ByteSegment2 data, int dataOffset)
    {
        Count = numRows;
        rowWide = unknown1Len == 2;
        timeWide = unknown2Len == 2;
        rowOffset = 0;
        timeOffset = rowOffset + unknown1Len;
        // Example: widths 2 and 4 give timeOffset 2 and RowSize 6, so Storage spans 6 * numRows
        // bytes.
        RowSize = timeOffset + unknown2Len;
        Storage = data.Slice(dataOffset, RowSize * numRows);
        // Unless the caller skips it, a failed layout check on the first column is reported as
        // CorruptData.
        if (!skipValidation)
        {
            if (!IsLayoutValid())
            {
                ErrorThrower.atnv(ErrorCode3.CorruptData);
            }
        }
    }

    private bool IsLayoutValid()
    {
        return NumberTable.rde(Storage, RowSize, rowOffset, rowWide);
    }

    internal void FindRange(TypeHandle key, out int min, out int max)
    {
        int num = key.bjiu();
        NumberTable.rde(Storage, Count, RowSize, rowOffset, (uint)num, rowWide, out var num2, out var num3);
        // A lookup result of -1 becomes min 1, max 0, which is an empty range. Otherwise both
        // 0-based results are shifted to 1-based rows.
        if (num2 == -1)
        {
            min = 1;
            max = 0;
        }
        else
        {
            min = num2 + 1;
            max = num3 + 1;
        }
    }

    internal TypeHandle ReadRowAt(int id)
    {
        int num = (id - 1) * RowSize;
        return TypeHandle.amsq(NumberTable.rde(Storage, num + rowOffset, rowWide));
    }

    internal Token2 ReadTimeAt(int id)
    {
        int num = (id - 1) * RowSize;
        return TableRefDecoder.FromRawToken(NumberTable.bfjv(Storage, num + timeOffset, timeWide));
    }
}
