/// <summary>
/// Visitable entity that holds access flags, a ushort index and a uint address.
/// </summary>
internal sealed class DescriptorEntry : EntityBase, IVisitable2 {
    public AccessFlags Descriptor;
    public ushort Index;
    public uint Address;
    public DescriptorEntry() {
    }
}
