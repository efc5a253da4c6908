/// <summary>
/// Abstract element built around a required Expression document, with an updater and an owner item
/// kept beside it.
/// </summary>
internal abstract class DocumentBase : ElementBase, Attribute2, IDescriptor, IGenericTarget, IMembered, IUpdatable {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal readonly Expression Document;
    private IUpdater updater;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Item owner;
    protected DocumentBase(Expression document) {
        // A null document throws ArgumentNullException, so Document is never null once
        // constructed.
        Document = document ?? throw new System.ArgumentNullException(StringTable2.Get(1681036651));
    }
}
