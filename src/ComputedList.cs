/// <summary>
/// Empty sealed list of RangeDescriptor entries; all behavior comes from EntryListBase.
/// </summary>
internal sealed class ComputedList : EntryListBase<RangeDescriptor>
{
  public ComputedList()
  {
  }
}
