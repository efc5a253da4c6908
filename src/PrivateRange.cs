/// <summary>
/// Visitable entity holding private low and high uint bounds.
/// </summary>
internal sealed class PrivateRange : EntityBase, IVisitable2
{
  private uint low;
  private uint high;

  public PrivateRange()
  {
  }
}
