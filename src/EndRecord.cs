/// <summary>
/// The listing record of MarkupBinaryWriter.WriteEndRecord: the end of a keyed element.
/// </summary>
internal sealed class EndRecord : BaseDescriptor
{
	public EndRecord()
		: base(ListingKind.KeyElementEnd)
	{
	}
}
