namespace Talrono.FX.Data.Json
{
	using System;
	using System.IO;

	/// <summary>
	/// Represents a reader that provides fast, non-cached, forward-only access to serialized Json data.
	/// </summary>
	public abstract class JsonReader : IDisposable
	{
		/// <summary>
		/// Gets the read state of the reader.
		/// </summary>
		public abstract JsonReadState ReadState { get; }

		/// <summary>
		/// Reads the next token and advances the reader one token.
		/// </summary>
		/// <returns>true if the next token was read successfully; false if there are no more tokens to read.</returns>
		public abstract bool Read();

		/// <summary>
		/// Gets a value indicating whether the reader has reached the end of input.
		/// </summary>
		public abstract bool Eof { get; }

		/// <summary>
		/// Gets the value of the current token.
		/// </summary>
		public abstract string Value { get; }

		/// <summary>
		/// Gets the type of the current token.
		/// </summary>
		public abstract JsonTokenType TokenType { get; }

		/// <summary>
		/// Gets the depth of the current token.
		/// </summary>
		public abstract int Depth { get; }

		#region Close

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// If overloaded in a derived class, performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		/// <param name="disposing">
		/// A <b>Boolean</b> value that indicates whether this method is being called due to a call to <see cref="M:Dispose()"/> method.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			// The check avoids running Close a second time when the reader was already closed
			// before Dispose.
			if (disposing)
			{
				if (this.ReadState != JsonReadState.Closed)
				{
					this.Close();
				}
			}
		}

		/// <summary>
		/// Closes the reader.
		/// </summary>
		public virtual void Close()
		{
		}

		#endregion Close

		#region CopyTo

		/// <summary>
		/// Copies the reader to <see cref="JsonWriter"/>.
		/// </summary>
		/// <param name="writer"><see cref="JsonWriter"/> to be written to.</param>
		public void CopyTo(JsonWriter writer)
		{
			// Copies from the current position to the end of input. Reading a token and writing it
			// happen in the same iteration, so the writer receives tokens in source order.
			while (this.Read())
			{
				switch (this.TokenType)
				{
					case JsonTokenType.BeginObject:
						writer.WriteBeginObject();
						continue;

					case JsonTokenType.EndObject:
						writer.WriteEndObject();
						continue;

					case JsonTokenType.BeginArray:
						writer.WriteBeginArray();
						continue;

					case JsonTokenType.EndArray:
						writer.WriteEndArray();
						continue;

					case JsonTokenType.Name:
						writer.WriteName(this.Value);
						continue;

					case JsonTokenType.NameSeparator:
						writer.WriteNameSeparator();
						continue;

					case JsonTokenType.ValueSeparator:
						writer.WriteValueSeparator();
						continue;

					case JsonTokenType.Whitespace:
						writer.WriteWhitespace(this.Value);
						continue;

					case JsonTokenType.InlineComment:
						writer.WriteInlineComment(this.Value);
						continue;

					case JsonTokenType.LineComment:
						writer.WriteLineComment(this.Value);
						continue;

					case JsonTokenType.Primitive:
						writer.WritePrimitive(this.Value);
						continue;
				}
				// Every handled case ends in continue, so this is reached only for a token type
				// with no matching writer call.
				throw new InvalidOperationException();
			}
		}

		#endregion CopyTo

		#region Factory

		/// <summary>
		/// Create new instance with default configuration.
		/// </summary>
		/// <param name="inputUri">URI to input data.</param>
		/// <returns>Instance of <see cref="JsonReader"/> wrapping input.</returns>
		public static JsonReader Create(string inputUri)
		{
			return Create(inputUri, null);
		}

		/// <summary>
		/// Create new instance using supplied configuration.
		/// </summary>
		/// <param name="inputUri">URI to input data.</param>
		/// <param name="settings">Configuration settings (can be null to use default configuration).</param>
		/// <returns>Instance of <see cref="JsonReader"/> wrapping input.</returns>
		public static JsonReader Create(string inputUri, JsonReaderSettings settings)
		{
			// The path is converted to JsonInput. The reader built from it is told, through
			// OwnsFile, whether it must close what it opens.
			return CreateCore((JsonInput)inputUri, settings);
		}

		/// <summary>
		/// Create new instance with default configuration.
		/// </summary>
		/// <param name="input">Input data.</param>
		/// <returns>Instance of <see cref="JsonReader"/> wrapping input.</returns>
		public static JsonReader Create(Stream input)
		{
			return Create(input, null);
		}

		/// <summary>
		/// Create new instance using supplied configuration.
		/// </summary>
		/// <param name="input">Input data.</param>
		/// <param name="settings">Configuration settings (can be null to use default configuration).</param>
		/// <returns>Instance of <see cref="JsonReader"/> wrapping input.</returns>
		public static JsonReader Create(Stream input, JsonReaderSettings settings)
		{
			return CreateCore((JsonInput)input, settings);
		}

		/// <summary>
		/// Create new instance with default configuration.
		/// </summary>
		/// <param name="input">Input data.</param>
		/// <returns>Instance of <see cref="JsonReader"/> wrapping input.</returns>
		public static JsonReader Create(TextReader input)
		{
			return Create(input, null);
		}

		/// <summary>
		/// Create new instance using supplied configuration.
		/// </summary>
		/// <param name="input">Input data.</param>
		/// <param name="settings">Configuration settings (can be null to use default configuration).</param>
		/// <returns>Instance of <see cref="JsonReader"/> wrapping input.</returns>
		public static JsonReader Create(TextReader input, JsonReaderSettings settings)
		{
			return CreateCore((JsonInput)input, settings);
		}

		private static JsonReader CreateCore(JsonInput inputInfo, JsonReaderSettings settings)
		{
			// Null settings mean the defaults. The text reader is always returned inside a
			// conformance wrapper, never bare.
			if (settings == null)
				settings = new JsonReaderSettings();

			// The settings are passed to the text reader and also to the wrapper, so both see the
			// same limits and comment rules.
			JsonReader jsonReader = new JsonTextReader(inputInfo, settings);
			return settings.ApplyConformance(jsonReader);
		}

		/// <summary>
		/// Create new instance using supplied configuration.
		/// </summary>
		/// <param name="reader">Input data.</param>
		/// <param name="settings">Configuration settings (can be null to use default configuration).</param>
		/// <returns>Instance of <see cref="JsonReader"/> wrapping input.</returns>
		/// <remarks>Will close input when closed.</remarks>
		public static JsonReader Create(JsonReader reader, JsonReaderSettings settings)
		{
			if (settings == null)
				settings = new JsonReaderSettings();

			// ApplyConformance first strips any existing wrapper layers. Calling this on an
			// already wrapped reader therefore replaces its conformance wrapper rather than
			// nesting a second one.
			return settings.ApplyConformance(reader);
		}

		#endregion Factory
	}
}
