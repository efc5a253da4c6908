/// <summary>
/// The listing record of MarkupBinaryWriter.PopScope: the end of an array property.
/// </summary>
internal sealed class ComplexRecord : BaseDescriptor
{
	public ComplexRecord()
		: base(ListingKind.PropertyArrayEnd)
	{
	}
}
