/// <summary>
/// EventPtr table row.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Ordinal2
{
    internal int Value;
}
