/// <summary>
/// MemberRef table row: class, name and signature blob.
/// Mutable value type, so a copy does not see later changes.
/// </summary>
struct Batch2
{
    internal int Index;
    internal int Count;
    internal int Capacity;
    internal object Owner;
    internal object Items;
}
