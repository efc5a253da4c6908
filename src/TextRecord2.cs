/// <summary>
/// The listing record of MarkupBinaryWriter.PopScope: the end of a list property.
/// </summary>
internal sealed class TextRecord2 : BaseDescriptor
{
	public TextRecord2()
		: base(ListingKind.PropertyIListEnd)
	{
	}
}
