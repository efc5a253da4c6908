/// <summary>
/// The listing record of MarkupBinaryWriter.WriteFlagRecord: a value.
/// </summary>
internal sealed class FlagRecord2 : BaseDescriptor
{
	int _value;

	public FlagRecord2()
		: base(ListingKind.Flag)
	{
	}

	public void SetValue(int value)
	{
		_value = value;
	}
}
