/// <summary>
/// The listing record of MarkupBinaryWriter.WriteConstructorRecord: a constructor with its two
/// members and two types.
/// </summary>
internal sealed class JoinDescriptor : BaseDescriptor
{
	MemberReference _head;
	MemberReference _tail;
	FileHandle _source;
	FileHandle _target;

	public JoinDescriptor()
		: base(ListingKind.Constructor)
	{
	}

	public void Head(MemberReference value)
	{
		_head = value;
	}

	public void Tail(MemberReference value)
	{
		_tail = value;
	}

	public void Source(FileHandle value)
	{
		_source = value;
	}

	public void Target(FileHandle value)
	{
		_target = value;
	}
}
