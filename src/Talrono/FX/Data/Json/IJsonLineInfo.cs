namespace Talrono.FX.Data.Json
{
	/// <summary>
	/// Provides line information for a reader.
	/// </summary>
	public interface IJsonLineInfo
	{
		/// <summary>
		/// Gets value indicating whether the class can return line information.
		/// </summary>
		bool HasLineInfo { get; }

		/// <summary>
		/// Gets the current line number.
		/// </summary>
		int LineNumber { get; }

		/// <summary>
		/// Gets the current line position.
		/// </summary>
		int LinePosition { get; }
	}
}
