/// <summary>
/// The start of a property in the markup listing, with its member and the related member
/// (PropertyRecord2, ValueRecord3, ConstantRecord2, ObjectRecord).
/// </summary>
internal abstract class PropertyStartRecord : BaseDescriptor
{
	MemberReference _member;
	MemberReference _relatedMember;

	protected PropertyStartRecord(ListingKind kind)
		: base(kind)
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
