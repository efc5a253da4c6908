/// <summary>
/// The listing record of MarkupBinaryWriter.WriteHeader: the start of the document with its flag.
/// </summary>
internal sealed class SwitchState : BaseDescriptor
{
	bool _flag;

	public SwitchState()
		: base(ListingKind.DocumentStart)
	{
	}

	public void SetFlag(bool value)
	{
		_flag = value;
	}
}
