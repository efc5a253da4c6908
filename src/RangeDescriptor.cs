/// <summary>
/// First and last offsets with a step between them.
/// </summary>
internal sealed class RangeDescriptor : EntityBase, IVisitable2 {
    public Address Kind;
    public MethodImplFlags Target;
    public AccessorKind Scope;
    public uint FirstOffset;
    public uint LastOffset;
    public uint Step;
    public RangeDescriptor() {
    }
}
