/// <summary>
/// The listing record of MarkupBinaryWriter.WriteDeferredElement: the start of a keyed element with
/// its types and flags.
/// </summary>
internal sealed class DeferredRecord : BaseDescriptor
{
	FileHandle _primary;
	FileHandle _secondary;
	FileHandle _tertiary;
	FileHandle _quaternary;
	bool _locked;
	bool _enabled;

	public DeferredRecord()
		: base(ListingKind.KeyElementStart)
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

	public void IsLocked(bool value)
	{
		_locked = value;
	}

	public void IsEnabled(bool value)
	{
		_enabled = value;
	}
}
