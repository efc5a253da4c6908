/// <summary>
/// Reports kind 41 and hands itself to the visitor before the base Accept runs.
/// </summary>
internal sealed class PointerTypeNode : SortableCollection<OffsetEntry>
{
    public override int Kind => 41;

    public override void Accept(IStatementVisitor visitor)
    {
        visitor.Visit(this);
        base.Accept(visitor);
    }
}
