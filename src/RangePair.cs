/// <summary>
/// The listing record of MarkupBinaryWriter.WriteMemberStart: the start of a member with its name
/// and its two types.
/// </summary>
internal sealed class RangePair : BaseDescriptor
{
	string _name;
	FileHandle _first;
	FileHandle _second;

	public RangePair()
		: base(ListingKind.MemberStart)
	{
	}

	public void SetName(string value)
	{
		_name = value;
	}

	public void SetFirst(FileHandle value)
	{
		_first = value;
	}

	public void SetSecond(FileHandle value)
	{
		_second = value;
	}
}
