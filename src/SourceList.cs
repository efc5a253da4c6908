/// <summary>
/// Collection of Expression entries that belongs to an owner item.
/// </summary>
internal sealed class SourceList : System.Collections.ObjectModel.Collection<Expression>, IDeclarationAcceptor {
    private Item owner;
    public SourceList(Item owner) {
        this.owner = owner;
    }
}
