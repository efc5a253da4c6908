/// <summary>
/// PE data directory: RVA and size.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Coordinate
{
    internal int X;
    internal int Y;
}
