namespace Talrono.FX
{
	/// <summary>
	/// Ending a text with a given character.
	/// </summary>
	public static class StringTermination
	{
		/// <summary>
		/// The text with the character added at its end, unless it ends with it already.
		/// </summary>
		public static string TerminateWith(this string value, char terminator) =>
			value.Length != 0 && value[value.Length - 1] == terminator ? value : value + terminator;
	}
}
