/// <summary>
/// ModuleRef table row: name.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Indexed
{
    internal int Index;
    internal object Value;
}
