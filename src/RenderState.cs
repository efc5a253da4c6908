/// <summary>
/// TypeDef table row: flags, name, namespace, base type, first field and first method; the two names are filled in after the rows are read.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct RenderState
{
    internal int Width;
    internal int Height;
    internal int X;
    internal int Y;
    internal int Flags;
    internal int Count;
    internal object Mode;
    internal string Path;
    internal string Name;
}
