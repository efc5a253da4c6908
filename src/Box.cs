/// <summary>
/// Assembly table row: hash algorithm, version, flags, public key, name and culture.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Box
{
    internal int Left;
    internal ushort Top;
    internal ushort Right;
    internal ushort Bottom;
    internal ushort Padding;
    internal int Margin;
    internal int Spacing;
    internal int Flags;
    internal int Stride;
}
