/// <summary>
/// Visitable entity holding an offset, a length, a name key and a query.
/// </summary>
internal sealed class OffsetEntry : EntityBase, IVisitable2 {
    public uint Offset;
    public NameSource Key;
    public uint Length;
    public ItemQuery Value;
    public OffsetEntry() {
    }
}
