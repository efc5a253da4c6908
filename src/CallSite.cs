using System.Collections.Generic;

/// <summary>
/// Expression node whose constructors either tag it with node kind 226 or take a kind from the
/// caller, and store the provider as both provider and current. The longer overloads chain to the
/// shorter ones, then attach a source expression and an attribute provider.
/// </summary>
internal sealed class CallSite : wc
{
  private ExpressionNode2 provider;
  private ExpressionNode source;
  private bool resolved;
  public ExpressionNode2 current;
  public bool primaryFlag;
  public bool secondaryFlag;

  public CallSite()
  {
    this.llb((NodeKind2) 226);
  }

  public CallSite(ExpressionNode2 provider, List<ExpressionNode2> nuggetStack)
    : base(nuggetStack, (NodeKind2) 226)
  {
    // current starts equal to provider; this is the only overload that sets resolved, and it sets
    // it to false, its default.
    this.provider = this.current = provider;
    this.resolved = false;
  }

  public CallSite(ExpressionNode2 provider, List<ExpressionNode2> nuggetStack, NodeKind2 scope)
    : base(nuggetStack, scope)
  {
    this.provider = provider;
    this.current = provider;
  }

  public CallSite(ExpressionNode2 provider, List<ExpressionNode2> nuggetStack, NodeKind2 scope, ExpressionNode source)
    : this(provider, nuggetStack, scope)
  {
    this.__ne3cfec8744e6279fcbb6b44a(source);
  }

  public CallSite(ExpressionNode2 provider, List<ExpressionNode2> nuggetStack, NodeKind2 scope, ExpressionNode source, AttributeInfo scopeMemberProvider)
    : this(provider, nuggetStack, scope, source)
  {
    this.lkw = scopeMemberProvider;
  }
}
