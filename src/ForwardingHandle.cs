sealed partial class ForwardingHandle : ExpressionNode, IRequestBinder
{
    #region Constructor
    public ForwardingHandle(ExpressionNode target)
        : base(NodeKind2.Forward)
    {
        this.target = target;
    }

    /// <summary>
    /// Same as the single-argument form, but also records the attribute information.
    /// </summary>
    public ForwardingHandle(ExpressionNode target, AttributeInfo attributeInfo)
        : this(target)
    {
        this.attributeInfo = attributeInfo;
    }
    #endregion

    ExpressionNode target;
}
