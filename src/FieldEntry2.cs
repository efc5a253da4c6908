/// <summary>
/// Visitable entity holding a query plus a uint offset and size.
/// </summary>
internal sealed class FieldEntry2 : EntityBase, IVisitable2
{
  public ItemQuery query;
  public uint offset;
  public uint size;

  public FieldEntry2()
  {
  }
}
