/// <summary>
/// The listing record of MarkupBinaryWriter.WriteValueRecord: the start of a list property.
/// </summary>
internal sealed class ConstantRecord2 : PropertyStartRecord
{
	public ConstantRecord2()
		: base(ListingKind.PropertyIListStart)
	{
	}
}
