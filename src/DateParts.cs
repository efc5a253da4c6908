/// <summary>
/// Constant table row: type, parent and value blob.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct DateParts
{
    internal byte Day;
    internal int Month;
    internal int Year;
}
