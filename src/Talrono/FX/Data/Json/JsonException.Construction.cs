namespace Talrono.FX.Data.Json
{
	using System;

	public partial class JsonException
	{
		/// <summary>
		/// Creates the exception with a message and no location.
		/// </summary>
		public JsonException(string message)
			: this(message, null, 0, 0, null)
		{
		}

		/// <summary>
		/// Creates the exception with a message, the line and position of the error and the URI of
		/// its source.
		/// </summary>
		internal JsonException(string message, int line, int position, string sourceUri)
			: this(message, null, line, position, sourceUri)
		{
		}
	}
}
