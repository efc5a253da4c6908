/// <summary>
/// The listing record of MarkupBinaryWriter.WriteValueRecord: the start of a complex property.
/// </summary>
internal sealed class PropertyRecord2 : PropertyStartRecord
{
	public PropertyRecord2()
		: base(ListingKind.PropertyComplexStart)
	{
	}
}
