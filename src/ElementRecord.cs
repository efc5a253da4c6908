/// <summary>
/// The start of an element in the markup listing, with its types and flags (FieldBinding,
/// DeferredRecord).
/// </summary>
internal abstract class ElementRecord : BaseDescriptor
{
	FileHandle _primary;
	FileHandle _secondary;
	FileHandle _tertiary;
	FileHandle _quaternary;
	bool _locked;
	bool _enabled;

	protected ElementRecord(ListingKind kind)
		: base(kind)
	{
	}

	public void Primary(FileHandle value)
	{
		_primary = value;
	}

	public void Secondary(FileHandle value)
	{
		_secondary = value;
	}

	public void Tertiary(FileHandle value)
	{
		_tertiary = value;
	}

	public void Quaternary(FileHandle value)
	{
		_quaternary = value;
	}

	public void SetLocked(bool value)
	{
		_locked = value;
	}

	public void SetEnabled(bool value)
	{
		_enabled = value;
	}
}
