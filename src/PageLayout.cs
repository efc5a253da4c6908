/*
 * Views rowCount fixed-size records in data, starting at offset, where each record is a first
 * column followed by a second. Codes are 1-based: with sizes 2 and 4, code 3 reads the first
 * column at byte 12 and the second at byte 14.
 */
#nullable enable

internal readonly struct PageLayout
{
    internal readonly int rowCount;
    private readonly bool firstIsWide;
    private readonly bool secondIsWide;
    private readonly int firstSize;
    internal readonly int recordSize;
    internal readonly ByteSegment2 rows;

    internal PageLayout(int rowCount, int firstSize, int secondSize, ByteSegment2 data, int offset)
    {
        this.rowCount = rowCount;
        // Only a size of exactly 2 marks a column as wide; any other size is read narrow.
        firstIsWide = firstSize == 2;
        secondIsWide = secondSize == 2;
        this.firstSize = firstSize;
        recordSize = this.firstSize + secondSize;
        rows = data.Slice(offset, recordSize * rowCount);
    }

    internal Blob2 ReadFirst(StatusCode code)
    {
        int offset = (code.GetCode() - 1) * recordSize;
        return Blob2.acwn(NumberTable.rdf(rows, offset, firstIsWide));
    }

    internal GuidRef ReadSecond(StatusCode code)
    {
        int offset = (code.GetCode() - 1) * recordSize;
        return GuidRef.rct(NumberTable.rdf(rows, offset + firstSize, secondIsWide));
    }
}
