using System.Collections.ObjectModel;

/// <summary>
/// Collection of ScopeBuilder items that keeps the Container given at construction.
/// </summary>
internal sealed class ItemCollection3 : Collection<ScopeBuilder>, IDeclarationAcceptor
{
  private readonly Container owner;

  public ItemCollection3(Container signature)
  {
    this.owner = signature;
  }
}
