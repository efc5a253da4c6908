/// <summary>
/// Layout state for one item, covering offset, length, level, dirty flag, handles, nodes and cache.
/// </summary>
internal sealed class LayoutContext : IResultProvider, IHandleProvider, IConsumer, ILayoutSink {
    private Item item;
    private int offset;
    private int length;
    private bool isDirty;
    private int level;
    private readonly MemberChain chain;
    private EntryCollection entries;
    private HandleTable handles;
    private CnwCollection nodes;
    private LayoutCache cache;
    private LayoutNode currentNode;
    public LayoutContext(Item item) {
        this.item = item;
        // Only item and chain are set here; the chain receives this context, and the other fields
        // keep their defaults.
        chain = new MemberChain(this);
    }
}
