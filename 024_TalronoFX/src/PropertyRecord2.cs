/// <summary>
/// The listing record of MarkupBinaryWriter.WriteValueRecord: the start of a complex property.
/// </summary>
internal sealed class PropertyRecord2 : BaseDescriptor
{
	MemberReference _member;
	MemberReference _relatedMember;

	public PropertyRecord2()
		: base(ListingKind.PropertyComplexStart)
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
