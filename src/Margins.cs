/// <summary>
/// ExportedType table row: flags, type id, name, namespace and implementation.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Margins
{
    internal int Left;
    internal int Top;
    internal int Right;
    internal int Bottom;
    internal int Margin;
}
