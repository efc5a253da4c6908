internal sealed class ExceptionList : EntryListBase<RangeRecord2>
{
  public ExceptionList()
  {
  }
}
