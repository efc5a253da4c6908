/// <summary>
/// TypeRef table row: resolution scope, name and namespace.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Viewport
{
    internal int Width;
    internal int Height;
    internal int Depth;
    internal object Mode;
}
