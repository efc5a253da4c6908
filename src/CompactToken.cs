/// <summary>
/// A metadata token with the table number and the row kept apart.
/// </summary>
internal readonly struct CompactToken
{
    private readonly int table;
    private readonly int row;

    public CompactToken(int table, int row)
    {
        this.table = table;
        this.row = row;
    }

    /// <summary>
    /// The table number.
    /// </summary>
    public int GetTable()
    {
        return table;
    }

    /// <summary>
    /// The row.
    /// </summary>
    public int GetRow()
    {
        return row;
    }
}
