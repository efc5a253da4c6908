/// <summary>
/// A position and size within a referenced target.
/// </summary>
internal sealed class RangeEntry3 : EntityBase, IVisitable2 {
    public ReferenceTarget Reference;
    public uint Position;
    public uint Size;
    public RangeEntry3() {
    }
}
