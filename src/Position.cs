/// <summary>
/// PropertyPtr table row.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Position
{
    internal int Offset;
}
