/// <summary>
/// Visitable entity with public uint start and end values.
/// </summary>
internal sealed class RangeRecord : EntityBase, IVisitable2
{
  public uint start;
  public uint end;

  public RangeRecord()
  {
  }
}
