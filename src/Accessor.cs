/// <summary>
/// Holds a single AccessorName built from the name passed to the constructor.
/// </summary>
internal sealed class Accessor : EntryBase
{
  private readonly AccessorName entry;

  public Accessor(string name)
  {
    this.entry = new AccessorName(name);
  }
}
