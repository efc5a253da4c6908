/// <summary>
/// Plain pair of internal integers named Row and Column.
/// </summary>
struct OffsetPair
{
    internal int Row;
    internal int Column;
}
