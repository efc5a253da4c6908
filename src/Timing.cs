/// <summary>
/// Module table row: generation, name, mvid, enc id and enc base id.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Timing
{
    internal ushort Hour;
    internal int Minute;
    internal int Second;
    internal int Millisecond;
    internal int Offset;
}
