/*
 * Carries the line, position and source URI of a JSON processing error, and builds a message that
 * includes that location. CreateFromSource reads the location from any value that implements
 * IJsonLineInfo and ISourceLocated. CreateMessage builds the text handed to the base exception.
 * GetObjectData and the deserialization constructor round-trip the location through "Line",
 * "Position" and an optional "Module" entry.
 */
namespace Talrono.FX.Data.Json
{
	using System;
	using System.Globalization;
	using System.Runtime.Serialization;

	/// <summary>
	/// Exception that indicates something went wrong during data processing.
	/// </summary>
	[Serializable]
	public partial class JsonException : SystemException
	{
		/// <summary>
		/// Zero for line and position means no location is known; CreateMessage then leaves the
		/// message without a location suffix.
		/// </summary>
		private readonly int line;
		private readonly int position;
		[OptionalField] private readonly string sourceUri;

		#region Construction

		internal static JsonException CreateFromSource(object value, string message)
		{
			int line = 0, position = 0;

			IJsonLineInfo li = value as IJsonLineInfo;
			if (li != null)
            {
				if (li.HasLineInfo)
                {
                    line = li.LineNumber;
                    position = li.LinePosition;
				}
			}

			string sourceUri = null;

			ISourceLocated located = value as ISourceLocated;
			if (located != null)
				sourceUri = located.SourceUri;

			return new JsonException(message, line, position, sourceUri);
		}

		internal static JsonException CreateFormatted(object value, string format, params object[] args)
		{
			// String.Format is called without a provider here, so the arguments are formatted with
			// the current culture.
			return CreateFromSource(value, String.Format(format, args));
		}

		#endregion Construction

		#region Serialization

		/// <summary>
		/// Deserialization constructor.
		/// </summary>
		/// <param name="info">The serialization information.</param>
		/// <param name="context">The streaming context.</param>
		protected JsonException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			line = (int)info.GetValue("Line", typeof(int));
			position = (int)info.GetValue("Position", typeof(int));
			// Defaults to empty because GetObjectData writes "Module" only when the URI is
			// non-empty, so a null URI comes back as an empty string.
			sourceUri = String.Empty;

			// The entries are enumerated instead of calling GetValue, because GetValue throws
			// SerializationException when "Module" is absent.
			SerializationInfoEnumerator e = info.GetEnumerator();
			while (e.MoveNext())
			{
				SerializationEntry current = e.Current;
				switch (current.Name)
				{
					case "Module":
						sourceUri = (string)current.Value;
						break;
				}
			}
		}

		internal JsonException(string message, Exception innerException, int line, int position, string sourceUri)
			: base(CreateMessage(message, line, position), innerException)
		{
			this.line = line;
			this.position = position;
			this.sourceUri = sourceUri;
		}

		/// <summary>
		/// Populates the serialization information with the exception data.
		/// </summary>
		/// <param name="info">The serialization information.</param>
		/// <param name="context">The streaming context.</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("Line", this.line);
			info.AddValue("Position", this.position);
			if (!String.IsNullOrEmpty(this.sourceUri))
				info.AddValue("Module", this.sourceUri);
		}

		#endregion Serialization

		#region Properties

		/// <summary>
		/// Gets the line where the Json error occurred.
		/// </summary>
		public int LineNumber
		{
			get { return this.line; }
		}

		/// <summary>
		/// Gets the position where the Json error occurred.
		/// </summary>
		public int LinePosition
		{
			get { return this.position; }
		}

		/// <summary>
		/// Gets the source URI where the Json error occurred.
		/// </summary>
		public string SourceUri
		{
			get { return this.sourceUri; }
		}

		private static string CreateMessage(string message, int line, int position)
		{
			if (message == null)
				return CreateMessage(StringResources.GetResourceString1(), null, line, position);

			// When line and position are both zero, the caller's text is returned unchanged; a
			// zero line with a nonzero position still goes through the wrapping format below.
			if (line == 0 && position == 0)
				return message;

			return CreateMessage(
				StringResources.GetResourceString4(),
				new string[] { message },
				line, position);
		}

		private static string CreateMessage(
			string message,
			string[] args,
			int line, int position)
		{
			string result;
			if (args != null)
			{
				result = String.Format(message, args);
			}
			else
			{
				result = message;
			}

			if (line != 0)
			{
				NumberFormatInfo numFormat = NumberFormatInfo.InvariantInfo;
				result = String.Format(
					StringResources.GetResourceString3(),
					result,
					line.ToString(numFormat),
					position.ToString(numFormat));
			}

			return result;
		}

		#endregion Properties
	}
}
