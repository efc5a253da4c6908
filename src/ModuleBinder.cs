/// <summary>
/// Element collection for one assembly; it keeps the discovery cache, readers, emitter, symbols and
/// lists of items, conditions, references and design nodes, each paired with a next-token counter.
/// </summary>
internal sealed class ModuleBinder : ElementCollection {
    private AssemblyInfo assembly;
    private ContextHolder contextHolder;
    private DiscoveryCache discoveryCache;
    private ElementBinder elementBinder;
    private ChunkedReader reader;
    private string path;
    private IStreamTransfer transfer;
    private System.Collections.Generic.List<DesignNode> designNodes;
    private System.Collections.Generic.List<Item> items;
    private System.Collections.Generic.List<ConditionItem> conditions;
    private System.Collections.Generic.List<ObjectReference> references;
    /// <summary>
    /// Queries are indexed two ways, by numeric token and by sibling node.
    /// </summary>
    private System.Collections.Generic.Dictionary<uint, ItemQuery> queriesByToken;
    private System.Collections.Generic.Dictionary<SiblingNode, ItemQuery> queriesByNode;
    private uint nextItemToken;
    private uint nextConditionToken;
    private uint nextReferenceToken;
    private uint nextQueryToken;
    private uint nextNodeToken;
    private ImageOptions options;
    private BinaryEmitter emitter;
    private SymbolTable2 symbols;
    private bool isBound;
    private IFileOpener fileOpener;
    private string outputPath;
    private NameTransformer nameTransformer;
    private System.Collections.Generic.List<BindingRule> rules;
    public ModuleBinder(AssemblyInfo assembly) {
        // Sets only the assembly; lists and dictionaries start null, counters start at zero and
        // isBound starts false.
        this.assembly = assembly;
    }
}
