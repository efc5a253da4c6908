/// <summary>
/// The listing record of MarkupBinaryWriter.WriteValueRecord: the start of an array property.
/// </summary>
internal sealed class ValueRecord3 : PropertyStartRecord
{
	public ValueRecord3()
		: base(ListingKind.PropertyArrayStart)
	{
	}
}
