/// <summary>
/// Visitable entity that holds a single uint of flags.
/// </summary>
internal sealed class FlagRecord : EntityBase, IVisitable2 {
    public uint Flags;
    public FlagRecord() {
    }
}
