/// <summary>
/// The listing record of MarkupBinaryWriter.PopScope: the end of a complex property.
/// </summary>
internal sealed class PopRecord : BaseDescriptor
{
	public PopRecord()
		: base(ListingKind.PropertyComplexEnd)
	{
	}
}
