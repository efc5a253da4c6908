/// <summary>
/// Property table row: flags, name and type signature blob.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Segment
{
    internal ModifierFlags Owner;
    internal int Offset;
    internal int Count;
}
