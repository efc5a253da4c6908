/// <summary>
/// The listing record of MarkupBinaryWriter.WriteStringRecord: a text under a tag.
/// </summary>
internal sealed class ElementTag : TextRecordBase
{
	string _tag;

	public ElementTag()
	{
		Kind(ListingKind.String);
	}

	public void Tag(string value)
	{
		_tag = value;
	}
}
