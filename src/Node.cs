/// <summary>
/// MethodDef table row: RVA, implementation flags, flags, name, signature and first parameter.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Node
{
    internal int Id;
    internal MethodImplFlags Type;
    internal ushort Flags;
    internal int Mode;
    internal int Level;
    internal int Depth;
    internal object Parent;
}
