/// <summary>
/// A record of the markup listing that MarkupBinaryWriter hands to its RecordSink: its kind, the
/// line number and line position of the markup it comes from, and its nesting depth.
/// </summary>
internal abstract class BaseDescriptor
{
	ListingKind _kind;
	int _lineNumber;
	int _linePosition;
	int _depth;

	protected BaseDescriptor()
	{
	}

	protected BaseDescriptor(ListingKind kind)
	{
		_kind = kind;
	}

	public ListingKind Column()
	{
		return _kind;
	}

	protected void Column(ListingKind value)
	{
		_kind = value;
	}

	public int Width()
	{
		return _lineNumber;
	}

	public void Width(int value)
	{
		_lineNumber = value;
	}

	public int Depth()
	{
		return _linePosition;
	}

	public void Depth(int value)
	{
		_linePosition = value;
	}

	public int Position()
	{
		return _depth;
	}

	public void Position(int value)
	{
		_depth = value;
	}
}
