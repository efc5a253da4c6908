/// <summary>
/// The listing record of MarkupBinaryWriter.WriteAttributeEnd: the end of the constructor
/// parameters.
/// </summary>
internal sealed class AttributeEndRecord : BaseDescriptor
{
	public AttributeEndRecord()
		: base(ListingKind.ConstructorParametersEnd)
	{
	}
}
