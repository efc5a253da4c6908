/// <summary>
/// The listing record of MarkupBinaryWriter.WriteValueRecord: the start of a list property.
/// </summary>
internal sealed class ConstantRecord2 : BaseDescriptor
{
	MemberReference _member;
	MemberReference _relatedMember;

	public ConstantRecord2()
		: base(ListingKind.PropertyIListStart)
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
