namespace Talrono.FX.Data.Json
{
	/// <summary>
	/// Represents the state of the reader.
	/// </summary>
	public enum JsonReadState
	{
		/// <summary>
		/// Initial state.
		/// </summary>
		Initial = 0,

		/// <summary>
		/// The <see cref="JsonReader.Read"/> method has been called.
		/// </summary>
		Interactive = 1,

		/// <summary>
		/// A syntactically invalid JSON was detected which prevents further work.
		/// </summary>
		Error = 2,

		/// <summary>
		/// End of JSON data is reached.
		/// </summary>
		EndOfFile = 3,

		/// <summary>
		/// The <see cref="JsonReader.Close"/> method has been called.
		/// </summary>
		Closed = 4,
	}
}
