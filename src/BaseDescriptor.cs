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

	public ListingKind Kind()
	{
		return _kind;
	}

	protected void Kind(ListingKind value)
	{
		_kind = value;
	}

	public int LineNumber()
	{
		return _lineNumber;
	}

	public void LineNumber(int value)
	{
		_lineNumber = value;
	}

	public int LinePosition()
	{
		return _linePosition;
	}

	public void LinePosition(int value)
	{
		_linePosition = value;
	}

	public int Depth()
	{
		return _depth;
	}

	public void Depth(int value)
	{
		_depth = value;
	}
}
