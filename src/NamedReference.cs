/// <summary>
/// Sibling node with a TypeSymbol target; the three-argument form stores parent as the target and
/// passes type to wsn.
/// </summary>
internal class NamedReference : SiblingNode, cal
{
  private TypeSymbol target;

  internal NamedReference(string token, TypeSymbol type)
    : base(token)
  {
    this.target = type;
  }

  public NamedReference(string token, TypeSymbol type, TypeSymbol parent)
    : this(token, parent)
  {
    this.wsn = type;
  }
}
