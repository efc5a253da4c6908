/// <summary>
/// CustomAttribute table row: parent, type and value blob.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Triple
{
    internal int X;
    internal int Y;
    internal int Z;
}
