/// <summary>
/// The listing record of MarkupBinaryWriter.WriteClosingRecord: the end of an element.
/// </summary>
internal sealed class ClosingRecord : BaseDescriptor
{
	public ClosingRecord()
		: base(ListingKind.ElementEnd)
	{
	}
}
