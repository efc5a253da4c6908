/// <summary>
/// Carries a single public uint Value and hands only itself to the visitor.
/// </summary>
internal sealed class UintTaggedNode : ElementBase, IBinder
{
    public uint Value;

    public void Accept(IStatementVisitorHost visitor)
    {
        visitor.Visit(this);
    }
}
