/// <summary>
/// NestedClass table row: nested class and enclosing class.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Offset
{
    internal int X;
    internal int Y;
}
