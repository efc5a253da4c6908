using System.Collections.ObjectModel;

/// <summary>
/// Collection of ValueSite items that keeps the INamedTarget given at construction.
/// </summary>
internal sealed class ListCollection : Collection<ValueSite>, IDeclarationAcceptor
{
  private INamedTarget target;

  public ListCollection(INamedTarget module)
  {
    this.target = module;
  }
}
