using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;

namespace Talrono.FX.Data.Json
{
	/// <summary>
	/// Represents a writer that provides a fast, non-cached, forward-only way of generating JSON streams or documents containing JSON data.
	/// </summary>
	public abstract class JsonWriter : IDisposable
	{
		#region Serialization

		/// <summary>
		/// Gets a value indicating the state of the writer.
		/// </summary>
		public abstract JsonWriteState WriteState
		{
			get;
		}

		/// <summary>
		/// Flushes whatever is in the buffer to the underlying streams and also flushes the underlying stream.
		/// </summary>
		public abstract void Flush ();

		/// <summary>
		/// Writes the opening brace that represents the beginning of an object.
		/// </summary>
		public abstract void WriteBeginObject ();

		/// <summary>
		/// Writes the closing brace that represents the ending of an object.
		/// </summary>
		public abstract void WriteEndObject ();

		/// <summary>
		/// Writes the opening square bracket that represents the beginning of an array.
		/// </summary>
		public abstract void WriteBeginArray ();

		/// <summary>
		/// Writes the closing square bracket that represents the ending of an array.
		/// </summary>
		public abstract void WriteEndArray ();

		/// <summary>
		/// Writes the name, which must be a valid JSON string.
		/// </summary>
		/// <param name="name">The name to write.</param>
		public abstract void WriteName (string name);

		/// <summary>
		/// Writes the name separator that separtates the name from the value and represents the colon character.
		/// </summary>
		public abstract void WriteNameSeparator ();

		/// <summary>
		/// Writes the value separator that separtates the values and represents the comma character.
		/// </summary>
		public abstract void WriteValueSeparator ();

		/// <summary>
		/// Writes whitespace.
		/// </summary>
		/// <param name="text">The string of white space characters.</param>
		public abstract void WriteWhitespace (string text);

		/// <summary>
		/// Writes an inline comment.
		/// </summary>
		/// <param name="text">Comment text.</param>
		public abstract void WriteInlineComment (string text);

		/// <summary>
		/// Writes a line comment.
		/// </summary>
		/// <param name="text">Comment text.</param>
		public abstract void WriteLineComment (string text);

		/// <summary>
		/// Writes a primitive JSON value (Number, String in quotes, or the Token <c>true</c>, <c>false</c>, or <c>null</c>).
		/// </summary>
		/// <param name="value">A primitive JSON value.</param>
		public abstract void WritePrimitive (string value);
		#endregion

		#region Disposable

		public void Dispose ()
		{
			// Dispose (false) is never called here, since there is no finalizer.
			Dispose (true);
		}

		[SuppressMessage ("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
		protected virtual void Dispose (bool disposing)
		{
			// Finalizer-style disposal skips Close, which would otherwise touch other managed
			// objects.
			if (!disposing)
				return;

			// Skipping an already closed writer makes Dispose after Close, or Dispose twice, do
			// nothing more.
			if (WriteState == JsonWriteState.Closed)
				return;

			// Derived writers get their output released through the normal Close path.
			Close ();
		}

		/// <summary>
		/// Closes this stream and the underlying stream.
		/// </summary>
		public virtual void Close ()
		{
		}
		#endregion

		#region Static

		#region Stream

		public static JsonWriter Create (Stream output, JsonWriterSettings settings)
		{
			// Every Create overload converts its argument to JsonInput, which decides how the
			// writer is obtained and whether the writer owns it.
			return CreateInternal ((JsonInput)output, settings);
		}

		public static JsonWriter Create (Stream output)
		{
			return Create (output, null);
		}
		#endregion

		#region TextWriter

		public static JsonWriter Create (TextWriter output, JsonWriterSettings settings)
		{
			return CreateInternal ((JsonInput)output, settings);
		}

		public static JsonWriter Create (TextWriter output)
		{
			return Create (output, null);
		}
		#endregion

		#region Filename

		public static JsonWriter Create (string outputFileName, JsonWriterSettings settings)
		{
			return CreateInternal ((JsonInput)outputFileName, settings);
		}

		public static JsonWriter Create (string outputFileName)
		{
			return Create (outputFileName, null);
		}
		#endregion

		static JsonWriter CreateInternal (
			JsonInput output,
			JsonWriterSettings settings)
		{
			// A null settings argument means default settings: no indentation, tab indent,
			// CloseOutput false, no encoding set.
			if (settings == null)
				settings = new JsonWriterSettings ();

			// The concrete writer always gets a non-null settings object, so its own null fallback
			// is not used from here.
			return settings.ApplySettings (new JsonTextWriter (output, settings));
		}

		public static JsonWriter Create (JsonWriter output, JsonWriterSettings settings)
		{
			if (settings == null)
				settings = new JsonWriterSettings ();

			// No new writer is made; the given writer is returned as the settings allow.
			return settings.ApplySettings (output);
		}
		#endregion
	}
}
