/// <summary>
/// InterfaceImpl table row: class and interface.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct InterfaceImplEntry
{
    internal int First;
    internal int Second;
}
