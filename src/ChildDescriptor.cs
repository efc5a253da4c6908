internal partial class ChildDescriptor : ExpressionNode2 {
    private ExpressionNode2 child;
    /// <summary>
    /// Sets no child; the node kind is NodeKind2.Child.
    /// </summary>
    public ChildDescriptor() : base(NodeKind2.Child) {
    }
    public ChildDescriptor(ExpressionNode2 child, NodeKind2 kind) : base(kind) {
        // Only this constructor stores the child through SetChild; the other constructors write
        // the field directly.
        SetChild(child);
    }
    public ChildDescriptor(ExpressionNode2 child, NodeKind2 kind, AttributeInfo attribute) : base(kind) {
        this.child = child;
        Attribute = attribute;
    }
    public ChildDescriptor(ExpressionNode2 child, NodeKind2 kind, ExpressionNode expression) : base(kind) {
        this.child = child;
        SetExpression(expression);
    }
    public ChildDescriptor(ExpressionNode2 child, NodeKind2 kind, ExpressionNode expression, AttributeInfo attribute) : base(kind) {
        this.child = child;
        // SetExpression runs before Attribute is assigned.
        SetExpression(expression);
        Attribute = attribute;
    }
}
