/// <summary>
/// Reports kind 43, visiting itself first and then running the base class's Accept.
/// </summary>
internal sealed class FunctionPointerNode : FragmentBase<FragmentEntry>
{
    public override int Kind => 43;

    public override void Accept(IStatementVisitor visitor)
    {
        visitor.Visit(this);
        base.Accept(visitor);
    }
}
