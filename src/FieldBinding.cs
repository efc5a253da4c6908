/// <summary>
/// The listing record of MarkupBinaryWriter.WriteElementStart: the start of an element.
/// </summary>
internal sealed class FieldBinding : ElementRecord
{
	public FieldBinding()
		: base(ListingKind.ElementStart)
	{
	}
}
