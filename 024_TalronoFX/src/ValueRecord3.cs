/// <summary>
/// The listing record of MarkupBinaryWriter.WriteValueRecord: the start of an array property.
/// </summary>
internal sealed class ValueRecord3 : BaseDescriptor
{
	MemberReference _member;
	MemberReference _relatedMember;

	public ValueRecord3()
		: base(ListingKind.PropertyArrayStart)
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
