namespace Talrono.FX.Data.Json
{
	using System;

	/// <summary>
	/// Provides a set of properties and methods for controlling Json reading.
	/// </summary>
	public sealed class JsonReaderSettings
	{
		#region Fields

		private bool closeInput = false;
		private bool ignoreWhitespace = false;
		private bool allowComments = true;
		private bool ignoreComments = false;
		/// <summary>
		/// 0 means no limit. JsonTextReader counts characters only when this is non-zero.
		/// </summary>
		private int maxCharactersInDocument = 0;
		private int maxDepth = 0;
		private JsonConformanceLevel conformanceLevel;

		#endregion Fields

		#region Settings

		/// <summary>
		/// Whether underlying stream/text reader should be closed when the Json reader is closed.
		/// </summary>
		public bool CloseInput
		{
			get { return this.closeInput; }
			set { this.closeInput = value; }
		}

		/// <summary>
		/// Determines whether Json token stream should contain whitespace tokens.
		/// </summary>
		public bool IgnoreWhitespace
		{
			get { return this.ignoreWhitespace; }
			set { this.ignoreWhitespace = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether comments are allowed.
		/// </summary>
		public bool AllowComments
		{
			get { return this.allowComments; }
			set { this.allowComments = value; }
		}

		/// <summary>
		/// Determines whether Json token stream should contain comment tokens.
		/// </summary>
		public bool IgnoreComments
		{
			get { return this.ignoreComments; }
			set { this.ignoreComments = value; }
		}

		/// <summary>
		/// Determines the maximum characters in a Json document (counted at parse time).
		/// </summary>
		public int MaxCharactersInDocument
		{
			get { return this.maxCharactersInDocument; }
			set { this.maxCharactersInDocument = value; }
		}

		/// <summary>
		/// Determines the maximum depth of read data (if enforced).
		/// </summary>
		public int MaxDepth
		{
			get { return this.maxDepth; }
			set { this.maxDepth = value; }
		}

		/// <summary>
		/// Gets or sets the conformance level.
		/// </summary>
		public JsonConformanceLevel ConformanceLevel
		{
			get { return this.conformanceLevel; }
			set { this.conformanceLevel = value; }
		}

		#endregion Settings

		#region Clone

		/// <summary>
		/// Follows GetInnerReader through every JsonReaderWrapper layer and returns the innermost
		/// reader. A reader that is not a wrapper is returned as is.
		/// </summary>
		private static JsonReader Clone(JsonReader reader)
		{
			for (; ; )
			{
				JsonReaderWrapper clonedReader = reader as JsonReaderWrapper;
				if (clonedReader == null)
					break;

				reader = clonedReader.GetInnerReader();
			}

			return reader;
		}

		#endregion Clone

		#region Interop

		internal JsonReader ApplyConformance(JsonReader reader)
		{
			// Unwrapping first keeps repeated calls from stacking wrappers.
			reader = Clone(reader);

			switch (this.ConformanceLevel)
			{
				case JsonConformanceLevel.Document:
					reader = new CompletionCheckingReader(reader, this);
					break;

				case JsonConformanceLevel.Fragment:
					reader = new JsonEndOfRootReader(reader, this);
					break;

				default:
					// Any level other than Document or Fragment fails when the reader is created,
					// not when it is first read.
					throw new InvalidOperationException(String.Format(
						"'{0}' conformance level is not supported.",
						ConformanceLevel.ToString()));
			}

			return reader;
		}

		#endregion Interop
	}
}
