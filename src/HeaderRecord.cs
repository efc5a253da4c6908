/// <summary>
/// A record that MarkupBinaryWriter.WriteRaw hands to its RecordWriter as it is; it writes itself.
/// </summary>
internal abstract class HeaderRecord
{
	public abstract void WriteTo(CompactWriter writer);
}
