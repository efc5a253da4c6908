/// <summary>
/// ImplMap table row: flags, member forwarded, import name and import scope.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Bounds4
{
    internal ushort Row;
    internal int Column;
    internal int Height;
    internal int Width;
}
