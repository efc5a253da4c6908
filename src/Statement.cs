/// <summary>
/// Abstract syntax node for statements with an optional parent expression node.
/// </summary>
internal abstract class Statement : SyntaxNode {
    public ExpressionNode2 Parent;
    /// <summary>
    /// Without an explicit kind, the node kind is NodeKind2.Statement.
    /// </summary>
    protected Statement() : base(NodeKind2.Statement) {
    }
    protected Statement(NodeKind2 kind) : base(kind) {
    }
    protected Statement(NodeKind2 kind, ExpressionNode2 parent) : base(kind) {
        Parent = parent;
    }
}
