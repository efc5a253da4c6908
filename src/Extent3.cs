/// <summary>
/// MethodImpl table row: class, body and declaration.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Extent3
{
    internal int X;
    internal int Y;
    internal int Z;
}
