/// <summary>
/// ManifestResource table row: offset, flags, name and implementation.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Slot
{
    internal int Index;
    internal NameSource Kind;
    internal int Start;
    internal int End;
}
