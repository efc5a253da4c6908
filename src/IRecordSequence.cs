/// <summary>
/// A session of records, as a context holder keeps it.
/// </summary>
internal interface IRecordSequence
{
}
