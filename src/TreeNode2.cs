/// <summary>
/// Tree node linking a source and a target Node2, with lists for statements, annotations and
/// decorators and a nullable flag.
/// </summary>
internal sealed class TreeNode2 : ValueNode {
    public Node2 Source;
    public Node2 Target;
    protected internal CallingConvention Header;
    protected internal CallingConvention Footer;
    protected internal System.Collections.Generic.List<Statement> Children;
    protected internal System.Collections.Generic.List<Annotation> Attributes;
    protected internal System.Collections.Generic.List<Annotation> Modifiers;
    protected internal System.Collections.Generic.List<Statement> Members;
    protected internal System.Collections.Generic.List<ExpressionNode2> Decorators;
    protected internal System.Nullable<bool> IsNullable;
    protected internal System.Collections.Generic.List<Annotation> Comments;
    /// <summary>
    /// Starts at -1 until it is assigned.
    /// </summary>
    private int index = -1;
    public TreeNode2(Node2 node) : base(NodeKind2.TreeNode) {
        // Source and Target start as the same node, and every list stays null until it is
        // assigned.
        Source = Target = node;
    }
}
