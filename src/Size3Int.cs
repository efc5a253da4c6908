/// <summary>
/// Param table row: flags, sequence and name.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Size3Int
{
    internal ushort Width;
    internal ushort Height;
    internal int Depth;
}
