/// <summary>
/// The listing record of MarkupBinaryWriter.WriteTypeStart: the start of a type.
/// </summary>
internal sealed class TypeStartRecord : BaseDescriptor
{
	FileHandle _primaryType;
	FileHandle _secondaryType;

	public TypeStartRecord()
		: base(ListingKind.TypeStart)
	{
	}

	public void SetPrimaryType(FileHandle value)
	{
		_primaryType = value;
	}

	public void SetSecondaryType(FileHandle value)
	{
		_secondaryType = value;
	}
}
