/// <summary>
/// Visitable entity with public uint start and end values.
/// </summary>
internal sealed class RangeEntry2 : EntityBase, IVisitable2
{
  public uint start;
  public uint end;

  public RangeEntry2()
  {
  }
}
