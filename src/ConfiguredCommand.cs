#region Configuration
partial class ConfiguredCommand : RootNode, IStatusSource
{
    public ConfiguredCommand()
    {
        this.SetKind(NodeKind2.Command);
        // The parent is set before the flags and the string are applied, so both are applied to a
        // node that already has its parent.
        parent = DefaultPanelSource.DefaultParent;
        this.Apply(NodeFlags.Visible | NodeFlags.Configurable);
        this.Apply(StringTable2.Get(1681060992));
    }

    /// <summary>
    /// Unlike the parameterless form, this one also marks the command as Primary and Persistent.
    /// </summary>
    public ConfiguredCommand(ExpressionNode.ExpressionScope scope, ExpressionNode.ExpressionArgs args, ExpressionNode.ExpressionOptions options, object state) :
        base(scope, args, options, state)
    {
        this.SetKind(NodeKind2.Command);
        parent = DefaultPanelSource.DefaultParent;
        this.Apply(NodeFlags.Primary | NodeFlags.Visible | NodeFlags.Configurable | NodeFlags.Persistent);
        this.Apply(StringTable2.Get(1681060992));
    }
}
#endregion
