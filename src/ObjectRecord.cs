/// <summary>
/// The listing record of MarkupBinaryWriter.WriteValueRecord: the start of a dictionary property.
/// </summary>
internal sealed class ObjectRecord : PropertyStartRecord
{
	public ObjectRecord()
		: base(ListingKind.PropertyIDictionaryStart)
	{
	}
}
