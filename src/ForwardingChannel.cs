sealed partial class ForwardingChannel : ExpressionNode, IRequestBinder
{
    #region Constructor
    public ForwardingChannel(ExpressionNode target)
        : base(NodeKind2.Channel)
    {
        this.target = target;
    }

    /// <summary>
    /// Same as the single-argument form, but also records the attribute information.
    /// </summary>
    public ForwardingChannel(ExpressionNode target, AttributeInfo attributeInfo)
        : this(target)
    {
        this.attributeInfo = attributeInfo;
    }
    #endregion

    ExpressionNode target;
}
