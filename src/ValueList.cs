/// <summary>
/// Empty sealed list of ValueRecord entries built on EntryListBase.
/// </summary>
internal sealed class ValueList : EntryListBase<ValueRecord>
{
  public ValueList()
  {
  }
}
