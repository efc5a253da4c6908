/// <summary>
/// Visitable entity carrying a single public uint offset.
/// </summary>
internal sealed class ExtentRecord : EntityBase, IVisitable2
{
  public uint offset;

  public ExtentRecord()
  {
  }
}
