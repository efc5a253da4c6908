/// <summary>
/// The records that the metadata writer lays out.
/// </summary>
internal static class RecordSet
{
    /// <summary>
    /// The base of a record.
    /// </summary>
    internal abstract class Record
    {
    }
}
