/// <summary>
/// PE section header: name, virtual size, virtual address, raw size, raw data pointer, relocation and line number pointers and counts, and characteristics.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct WindowInfo
{
    internal string Title;
    internal int Left;
    internal int Top;
    internal int Width;
    internal int Height;
    internal int Right;
    internal int Bottom;
    internal ushort Major;
    internal ushort Minor;
    internal int Flags;
}
