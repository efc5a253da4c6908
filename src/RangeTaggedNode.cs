/// <summary>
/// Holds a public target handle plus Begin and End values, and Accept visits only this node.
/// </summary>
internal sealed class RangeTaggedNode : ElementBase, IBinder
{
    public PackedHandle Target;
    public uint Begin;
    public uint End;

    public void Accept(IStatementVisitorHost visitor)
    {
        visitor.Visit(this);
    }
}
