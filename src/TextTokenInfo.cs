/// <summary>
/// The listing record of MarkupBinaryWriter.WriteTextRecord: a labelled text.
/// </summary>
internal sealed class TextTokenInfo : TextRecordBase
{
	string _label;

	public TextTokenInfo()
	{
		Kind(ListingKind.Text);
	}

	public void SetLabel(string value)
	{
		_label = value;
	}
}
