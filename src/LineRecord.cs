/// <summary>
/// The listing record of MarkupBinaryWriter.WriteLineRecord: the end of the document.
/// </summary>
internal sealed class LineRecord : BaseDescriptor
{
	public LineRecord()
		: base(ListingKind.DocumentEnd)
	{
	}
}
