/// <summary>
/// Indexed item whose parameterless form passes 0 as flags to the base.
/// </summary>
internal sealed class UnsignedKey : IndexedItem2
{
  public UnsignedKey()
    : this(0U)
  {
  }

  public UnsignedKey(uint flags)
    : base(flags)
  {
  }
}
