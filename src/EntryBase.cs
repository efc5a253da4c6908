/// <summary>
/// The base of the named entries that the metadata writer lays out.
/// </summary>
internal abstract class EntryBase
{
}
