namespace Talrono.FX.Data.Json
{
	/// <summary>
	/// Specifies date/time serialization format.
	/// </summary>
	public enum JsonDateTimeSerializationFormat
	{
		/// <summary>
		/// ISO 8601 serialization format.
		/// </summary>
		Iso = 0,

		/// <summary>
		/// Serialization format used by Microsoft legacy serializers.
		/// </summary>
		Microsoft = 1,
	}
}
