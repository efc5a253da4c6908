/// <summary>
/// The listing record of MarkupBinaryWriter.WriteMemberRecord: a property with its member, name,
/// references and types.
/// </summary>
internal sealed class ReferenceInfo2 : BaseDescriptor
{
	MemberFlags2 _owner;
	FileHandle _fieldC;
	FileHandle _fieldD;
	FileHandle _ownerType;
	FileHandle _valueType;
	MemberReference _member;
	MemberReference _relatedMember;
	string _name;
	MemberReference _typeRef;
	MemberReference _declaringRef;

	public ReferenceInfo2()
		: base(ListingKind.Property)
	{
	}

	public void SetOwner(MemberFlags2 value)
	{
		_owner = value;
	}

	public void SetFieldC(FileHandle value)
	{
		_fieldC = value;
	}

	public void SetFieldD(FileHandle value)
	{
		_fieldD = value;
	}

	public void SetOwnerType(FileHandle value)
	{
		_ownerType = value;
	}

	public void SetValueType(FileHandle value)
	{
		_valueType = value;
	}

	public void SetMember(MemberReference value)
	{
		_member = value;
	}

	public void SetRelatedMember(MemberReference value)
	{
		_relatedMember = value;
	}

	public void SetName(string value)
	{
		_name = value;
	}

	public void SetTypeRef(MemberReference value)
	{
		_typeRef = value;
	}

	public void SetDeclaringRef(MemberReference value)
	{
		_declaringRef = value;
	}
}
