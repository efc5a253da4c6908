/// <summary>
/// Entry list of RangeRecord items, whose empty constructor adds no setup of its own.
/// </summary>
internal sealed class ExceptionList : EntryListBase<RangeRecord>
{
  public ExceptionList()
  {
  }
}
