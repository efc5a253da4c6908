/// <summary>
/// Empty sealed list of RecordEntry2 entries built on EntryListBase.
/// </summary>
internal sealed class ImportList : EntryListBase<RecordEntry2>
{
  public ImportList()
  {
  }
}
