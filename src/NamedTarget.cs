/// <summary>
/// Section holding the name from its constructor plus a query that starts unset.
/// </summary>
internal class NamedTarget : SectionBase, ILabeled, IConfigurable, IAcceptor
{
  private string name;
  private ItemQuery query;

  public NamedTarget(string name)
  {
    this.name = name;
  }
}
