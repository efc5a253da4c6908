/// <summary>
/// The listing record of MarkupBinaryWriter.WriteBindingRecord: a binding with its two types.
/// </summary>
internal sealed class ItemRecord : BaseDescriptor
{
	FileHandle _lower;
	FileHandle _upper;

	public ItemRecord()
		: base(ListingKind.Binding)
	{
	}

	public void SetLower(FileHandle value)
	{
		_lower = value;
	}

	public void SetUpper(FileHandle value)
	{
		_upper = value;
	}
}
