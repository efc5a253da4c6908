/// <summary>
/// Expression node of kind 328; its constructors chain down to the parameterless one, then may set
/// an attribute provider and attach a source.
/// </summary>
internal sealed class ValueCallSite : ExpressionNode2
{
  public ValueCallSite()
    : base((NodeKind2) 328)
  {
  }

  public ValueCallSite(AttributeInfo scopeMemberProvider)
    : this()
  {
    this.lkw = scopeMemberProvider;
  }

  public ValueCallSite(ExpressionNode source, AttributeInfo scopeMemberProvider)
    : this(scopeMemberProvider)
  {
    this.__ne3cfec8744e6279fcbb6b44a(source);
  }

  public ValueCallSite(ExpressionNode source)
    : this()
  {
    this.__ne3cfec8744e6279fcbb6b44a(source);
  }
}
