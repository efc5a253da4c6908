/// <summary>
/// The listing record of MarkupBinaryWriter.PopScope: the end of a dictionary property.
/// </summary>
internal sealed class DefaultRecord2 : BaseDescriptor
{
	public DefaultRecord2()
		: base(ListingKind.PropertyIDictionaryEnd)
	{
	}
}
