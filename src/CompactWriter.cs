using System.IO;

/// <summary>
/// The binary writer of the markup records, the counterpart of ExtendedBinaryReader.
/// </summary>
internal sealed class CompactWriter : BinaryWriter
{
	public CompactWriter(Stream output)
		: base(output)
	{
	}

	public void WritePackedInt(int value)
	{
		Write7BitEncodedInt(value);
	}
}
