/// <summary>
/// ClassLayout table row: packing size, class size and parent type.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Color3
{
    internal ushort Red;
    internal int Green;
    internal int Blue;
}
