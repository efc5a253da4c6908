/// <summary>
/// Field table row: flags, name and signature blob.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Texture
{
    internal ushort Width;
    internal int Height;
    internal int Depth;
    internal object Format;
}
