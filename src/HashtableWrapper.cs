using System.Collections;

/// <summary>
/// Wraps a non-generic Hashtable and a loader; enumeration yields only the stored values, in no
/// defined order.
/// </summary>
internal sealed class HashtableWrapper : IDeclarationAcceptor, IEnumerable
{
  private IDictionary items;
  private IAssemblyLoader loader;

  public HashtableWrapper(IAssemblyLoader assembly)
  {
    this.loader = assembly;
    this.items = (IDictionary) new Hashtable();
  }

  public IEnumerator GetEnumerator()
  {
    return (IEnumerator) this.items.Values.GetEnumerator();
  }
}
