internal sealed class Accessor : EntryBase
{
  private readonly bka entry;

  public Accessor(string name)
  {
    this.entry = new bka(name);
  }
}
