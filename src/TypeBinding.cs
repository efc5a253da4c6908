/*
 * Container that binds to an owner TypeSymbol through ocm and keeps a ScopeBuilder collection that
 * is hidden from the debugger.
 */
using System.Diagnostics;

internal sealed partial class TypeBinding : Container, IConfigurable, IDeclarationAcceptor
{
  private TypeSymbol owner;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private ItemCollection3 items;
  private ItemQuery query;

  public TypeBinding()
  {
  }

  public TypeBinding(TypeSymbol owner)
  {
    this.ocm(owner);
  }
}
