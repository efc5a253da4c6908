/// <summary>
/// AssemblyRef table row: version, flags, public key or token, name, culture and hash value.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Grid
{
    internal ushort Width;
    internal ushort Height;
    internal ushort Depth;
    internal ushort Stride;
    internal int Pitch;
    internal int Alignment;
    internal int Padding;
    internal int Spacing;
    internal int Layers;
    internal object Owner;
}
