/// <summary>
/// Reports kind 25 and hands itself to the visitor before the base class's Accept runs.
/// </summary>
internal sealed class ArrayTypeNode : SortableCollection<PriorityEntry>
{
    public override int Kind => 25;

    public override void Accept(IStatementVisitor visitor)
    {
        visitor.Visit(this);
        base.Accept(visitor);
    }
}
