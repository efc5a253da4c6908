/// <summary>
/// A row of the member reference table (metadata table 10), by its row number.
/// </summary>
internal readonly struct TenBlockAddress
{
    readonly int m_Row;

    TenBlockAddress(int row)
    {
        m_Row = row;
    }

    public static TenBlockAddress Create(int row) => new TenBlockAddress(row);
}
