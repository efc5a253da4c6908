namespace Talrono.FX.Data.Json
{
	/// <summary>
	/// Represents the type of conformance for JSON data specified by the
	/// <see cref="JsonReader"/> or <see cref="JsonWriter"/> classes, the
	/// <see cref="M:JsonReader.Create"/> or <see cref="M:JsonWriter.Create"/> methods,
	/// or the <see cref="JsonReaderSettings"/> or <see cref="JsonWriterSettings"/> objects.
	/// </summary>
	public enum JsonConformanceLevel
	{
		/// <summary>
		/// The JSON data must be in standalone document.
		/// </summary>
		Document = 0,

		/// <summary>
		/// The JSON data can be any fragment.
		/// </summary>
		Fragment = 1,
	}
}
