/// <summary>
/// The listing record of MarkupBinaryWriter.WriteObjectRecord: an entry with its member, key and
/// value, their types and converters.
/// </summary>
internal sealed class EventRecord : BaseDescriptor
{
	MemberReference _member;
	MemberReference _relatedMember;
	FileHandle _keyType;
	FileHandle _itemType;
	object _key;
	object _value;
	FileHandle _keyConverter;
	FileHandle _valueConverter;
	bool _keyFlag;
	bool _valueFlag;

	public EventRecord()
		: base(ListingKind.Event)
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

	public void SetKeyType(FileHandle value)
	{
		_keyType = value;
	}

	public void SetItemType(FileHandle value)
	{
		_itemType = value;
	}

	public void SetKey(object value)
	{
		_key = value;
	}

	public void SetValue(object value)
	{
		_value = value;
	}

	public void SetKeyConverter(FileHandle value)
	{
		_keyConverter = value;
	}

	public void SetValueConverter(FileHandle value)
	{
		_valueConverter = value;
	}

	public void SetKeyFlag(bool value)
	{
		_keyFlag = value;
	}

	public void SetValueFlag(bool value)
	{
		_valueFlag = value;
	}
}
