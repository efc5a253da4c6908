internal sealed partial class KeyStorage : RecordBase2, ear
{
	/// <summary>
	/// Kept as a 16-bit short beside the nested data value.
	/// </summary>
	private short kind;

	private KeyStorage.asw data;
}
