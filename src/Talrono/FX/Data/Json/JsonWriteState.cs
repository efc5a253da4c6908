namespace Talrono.FX.Data.Json
{
	/// <summary>
	/// Represents the state of the writer.
	/// </summary>
	public enum JsonWriteState
	{
		/// <summary>
		/// The state of the writer before the first write method call.
		/// </summary>
		Initial = 0,

		/// <summary>
		/// Any write method can be called.
		/// </summary>
		Interactive = 1,

		/// <summary>
		/// An exception has been thrown during one of the write method calls. The writer is unusable in this state.
		/// </summary>
		Error = 2,

		/// <summary>
		/// The <see cref="JsonWriter.Close"/> method has been called.
		/// </summary>
		Closed = 3,
	}
}
