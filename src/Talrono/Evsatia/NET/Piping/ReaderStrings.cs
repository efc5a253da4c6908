namespace Talrono.Evsatia.NET.Piping
{
	/// <summary>
	/// The messages of the JSON readers' format errors.
	/// </summary>
	static class ReaderStrings
	{
		public const string JsonObjectExpected = "A JSON object was expected.";

		public const string JsonPropertyExpected = "A JSON property name was expected.";

		public const string JsonInvalidPropertyName = "The JSON property name is not valid.";

		public const string JsonBadDocumentFormat = "The JSON document ended before the object was closed.";

		/// <summary>
		/// {0}: the token type that was met.
		/// </summary>
		public const string JsonInvalidInput = "Unexpected JSON token '{0}'.";
	}
}
