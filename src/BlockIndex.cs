/// <summary>
/// Decodes rows of a fixed-width table held in a slice of a byte segment. Each row has a 4-byte
/// kind, a label column and a name column sharing one width, a time column, then two link columns.
/// Rows are addressed from 1, either by a TypeHandle through bjiu() or by a plain int, so row n
/// begins at (n - 1) * RowSize. FindFirstRow and FindLastRow look up an id in the second and first
/// link columns and return the row at the end of a run of equal values.
/// </summary>
internal struct BlockIndex
{
    internal readonly int Count;

    private readonly bool firstLinkWide;

    private readonly bool secondLinkWide;

    private readonly bool timeWide;

    private readonly bool nameWide;

    private readonly int kindOffset;

    private readonly int labelOffset;

    private readonly int nameOffset;

    private readonly int timeOffset;

    private readonly int firstLinkOffset;

    private readonly int secondLinkOffset;

    internal readonly int RowSize;

    internal ByteSegment2 Storage;

    internal BlockIndex(int numRows, int unknown1Len, int unknown2Len, int unknown3Len, int unknown4Len, ByteSegment2 data, int dataOffset)
    {
        Count = numRows;
        firstLinkWide = unknown1Len == 2;
        secondLinkWide = unknown2Len == 2;
        timeWide = unknown3Len == 2;
        nameWide = unknown4Len == 2;
        kindOffset = 0;
        labelOffset = kindOffset + 4;
        nameOffset = labelOffset + unknown4Len;
        timeOffset = nameOffset + unknown4Len;
        firstLinkOffset = timeOffset + unknown3Len;
        secondLinkOffset = firstLinkOffset + unknown1Len;
        // Example: widths 2, 2, 4 and 2 for first link, second link, time and name give label 4,
        // name 6, time 8, first link 12, second link 14 and RowSize 16.
        RowSize = secondLinkOffset + unknown2Len;
        Storage = data.Slice(dataOffset, RowSize * numRows);
    }

    [Marker]
    internal EntryFlags3 ReadKindAt(TypeHandle row)
    {
        int num = (row.bjiu() - 1) * RowSize;
        // The 4-byte kind is read as unsigned and cast through int into the flags enum.
        return (EntryFlags3)(int)Storage.ReadUInt32(num + kindOffset);
    }

    [Marker]
    internal TaggedValue ReadNameAt(TypeHandle row)
    {
        int num = (row.bjiu() - 1) * RowSize;
        return TaggedValue.FromUInt(NumberTable.rdf(Storage, num + nameOffset, nameWide));
    }

    [Marker]
    internal Blob2 ReadValueAt(TypeHandle row)
    {
        int num = (row.bjiu() - 1) * RowSize;
        return Blob2.acwn(NumberTable.rdf(Storage, num + nameOffset, nameWide));
    }

    [Marker]
    internal Blob2 ReadLabelAt(TypeHandle row)
    {
        int num = (row.bjiu() - 1) * RowSize;
        return Blob2.acwn(NumberTable.rdf(Storage, num + labelOffset, nameWide));
    }

    [Marker]
    internal Token2 ReadTimeAt(TypeHandle row)
    {
        int num = (row.bjiu() - 1) * RowSize;
        return TableRefDecoder.FromRawToken(NumberTable.bfjv(Storage, num + timeOffset, timeWide));
    }

    [Marker]
    internal int ReadFirstLink(int id)
    {
        int num = (id - 1) * RowSize;
        return NumberTable.rde(Storage, num + firstLinkOffset, firstLinkWide);
    }

    [Marker]
    internal int ReadSecondLink(int id)
    {
        int num = (id - 1) * RowSize;
        return NumberTable.rde(Storage, num + secondLinkOffset, secondLinkWide);
    }

    internal TypeHandle FindFirstRow(int id, int defaultValue)
    {
        int num = Count;
        // The lookup's 0-based result is shifted to a 1-based row, so -1 becomes 0 and returns the
        // default handle below.
        int num2 = NumberTable.rdf(Storage, num, RowSize, secondLinkOffset, (uint)id, secondLinkWide) + 1;
        if (num2 == 0)
        {
            return default(TypeHandle);
        }
        // A result past the last row yields the last row only while id does not exceed
        // defaultValue; otherwise it yields the default handle.
        if (num2 > num)
        {
            if (id <= defaultValue)
            {
                return TypeHandle.amsq(num);
            }
            return default(TypeHandle);
        }
        // When the found row matches id, step forward through the run of rows with the same link,
        // stopping at Count. For links 1, 3, 3, 3, 5 and a hit on row 2, id 3 ends at row 4.
        if (ReadSecondLink(num2) == id)
        {
            int num3;
            for (; num2 < num; num2 = num3)
            {
                num3 = num2 + 1;
                if (ReadSecondLink(num3) != id)
                {
                    break;
                }
            }
        }
        return TypeHandle.amsq(num2);
    }

    internal TypeHandle FindLastRow(int id, int defaultValue)
    {
        int num = Count;
        // Same steps as FindFirstRow, but the search and the forward walk use the first link
        // column.
        int num2 = NumberTable.rdf(Storage, num, RowSize, firstLinkOffset, (uint)id, firstLinkWide) + 1;
        if (num2 == 0)
        {
            return default(TypeHandle);
        }
        if (num2 > num)
        {
            if (id <= defaultValue)
            {
                return TypeHandle.amsq(num);
            }
            return default(TypeHandle);
        }
        if (ReadFirstLink(num2) == id)
        {
            int num3;
            for (; num2 < num; num2 = num3)
            {
                num3 = num2 + 1;
                if (ReadFirstLink(num3) != id)
                {
                    break;
                }
            }
        }
        return TypeHandle.amsq(num2);
    }
}
