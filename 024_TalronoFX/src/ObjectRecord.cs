/// <summary>
/// The listing record of MarkupBinaryWriter.WriteValueRecord: the start of a dictionary property.
/// </summary>
internal sealed class ObjectRecord : BaseDescriptor
{
	MemberReference _member;
	MemberReference _relatedMember;

	public ObjectRecord()
		: base(ListingKind.PropertyIDictionaryStart)
	{
	}

	public void SetMember(MemberReference value)
	{
		_member = value;
	}

	public void SetRelatedMember(MemberReference value)
	{
		_relatedMember = value;
	}
}
