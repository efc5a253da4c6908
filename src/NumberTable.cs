/// <summary>
/// Static holder whose nested Table class wraps an array of uint values.
/// </summary>
internal static class NumberTable
{
	private sealed class Table
	{
		public uint[] values;
	}
}
