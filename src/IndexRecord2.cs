/// <summary>
/// The listing record of MarkupBinaryWriter.WriteIndexRecord: the start of the constructor
/// parameters.
/// </summary>
internal sealed class IndexRecord2 : BaseDescriptor
{
	public IndexRecord2()
		: base(ListingKind.ConstructorParametersStart)
	{
	}
}
