namespace Talrono.FX.Data.Json
{
	/// <summary>
	/// Specifies how <see cref="System.DateTime"/> and <see cref="System.DateTimeOffset"/> values
	/// to be serialized.
	/// </summary>
	public enum JsonDateTimeZoneSerializationMode
	{
		/// <summary>
		/// The time zone is unspecified.
		/// </summary>
		Unspecified = 0,

		/// <summary>
		/// The time zone is determined based on the value's
		/// <see cref="P:System.DateTime.Kind"/> value.
		/// </summary>
		RoundtripKind = 1,

		/// <summary>
		/// The time zone is local.
		/// </summary>
		Local = 2,

		/// <summary>
		/// The time zone is UTC.
		/// </summary>
		Utc = 3,
	}
}
