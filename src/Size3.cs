/// <summary>
/// Event table row: flags, name and event type.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Size3
{
    internal ushort Width;
    internal int Height;
    internal int Depth;
}
