/// <summary>
/// Empty sealed list of MaskRecord entries built on EntryListBase.
/// </summary>
internal sealed class LiteralList : EntryListBase<MaskRecord>
{
  public LiteralList()
  {
  }
}
