/// <summary>
/// The listing record of MarkupBinaryWriter.WriteCollectionRecord: a collection with its member and
/// types.
/// </summary>
internal sealed class SlotHolder : BaseDescriptor
{
	MemberReference _member;
	MemberReference _relatedMember;
	FileHandle _ownerType;
	FileHandle _valueType;
	FileHandle _first;
	FileHandle _second;
	FileHandle _third;
	FileHandle _fourth;

	public SlotHolder()
		: base(ListingKind.Collection)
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

	public void SetOwnerType(FileHandle value)
	{
		_ownerType = value;
	}

	public void SetValueType(FileHandle value)
	{
		_valueType = value;
	}

	public void SetFirst(FileHandle value)
	{
		_first = value;
	}

	public void SetSecond(FileHandle value)
	{
		_second = value;
	}

	public void SetThird(FileHandle value)
	{
		_third = value;
	}

	public void SetFourth(FileHandle value)
	{
		_fourth = value;
	}
}
