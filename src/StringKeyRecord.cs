/// <summary>
/// The listing record of MarkupBinaryWriter.WriteKeyRecord: a key.
/// </summary>
internal sealed class StringKeyRecord : BaseDescriptor
{
	string _key;

	public StringKeyRecord()
		: base(ListingKind.Key)
	{
	}

	public void SetKey(string value)
	{
		_key = value;
	}
}
