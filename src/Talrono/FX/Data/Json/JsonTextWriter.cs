/*
 * Writes JSON tokens as raw text to a TextWriter taken from a JsonInput, with no escaping,
 * validation or automatic separators, so callers must emit every brace, name, separator and value
 * in order. The constructor decides once whether the output is owned. Close and Dispose then
 * either close or just flush the TextWriter. Close records the Closed state so that the base
 * Dispose does not call Close again.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Talrono.FX.Data.Json
{
	/// <summary>
	/// Represents indentented text output of JSON data.
	/// </summary>
	[EditorBrowsable (EditorBrowsableState.Never)]
	public class JsonTextWriter : JsonWriter
	{
		bool m_CloseOutput;
		TextWriter m_TextWriter;
		JsonWriteState m_State = JsonWriteState.Initial;

		internal JsonTextWriter (JsonInput output, JsonWriterSettings settings)
		{
			// With no settings, defaults are built with CloseOutput set to true.
			if (settings == null)
			{
				settings = new JsonWriterSettings ();
				settings.CloseOutput = true;
			}

			// The output is owned when the settings ask for it or when the input reports that it
			// owns the file.
			m_CloseOutput = settings.CloseOutput || output.OwnsFile ();
			m_TextWriter = output.GetWriter (settings.Encoding);
		}

		#region Disposable

		[SuppressMessage ("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);

			if (disposing)
			{
				// The base Dispose has already run Close, and the TextWriter is disposed only when
				// owned.
				if (m_CloseOutput)
					m_TextWriter.Dispose ();
			}
		}

		#endregion

		#region Writer

		public override void Close ()
		{
			if (m_State == JsonWriteState.Closed)
				return;

			// Output that is not owned is flushed rather than closed, so the caller can keep using
			// it.
			if (m_CloseOutput)
				m_TextWriter.Close ();
			else
				m_TextWriter.Flush ();

			m_State = JsonWriteState.Closed;
		}

		public override JsonWriteState WriteState
		{
			get { return m_State; }
		}

		public override void Flush ()
		{
			m_TextWriter.Flush ();
		}
		#endregion

		#region Intrinsic

		public override void WriteBeginObject ()
		{
			m_TextWriter.Write ('{');
		}

		public override void WriteEndObject ()
		{
			m_TextWriter.Write ('}');
		}

		public override void WriteBeginArray ()
		{
			m_TextWriter.Write ('[');
		}

		public override void WriteEndArray ()
		{
			m_TextWriter.Write (']');
		}

		public override void WriteName (string name)
		{
			// The name is written verbatim, so the caller must supply quotes and escaping.
			m_TextWriter.Write (name);
		}

		public override void WriteNameSeparator ()
		{
			m_TextWriter.Write (':');
		}

		public override void WriteValueSeparator ()
		{
			m_TextWriter.Write (',');
		}

		public override void WriteWhitespace (string text)
		{
			m_TextWriter.Write (text);
		}

		public override void WriteInlineComment (string text)
		{
			m_TextWriter.Write ("/*");
			m_TextWriter.Write (text);
			m_TextWriter.Write ("*/");
		}

		public override void WriteLineComment (string text)
		{
			// No newline is written, so the caller must end the line.
			m_TextWriter.Write ("//");
			m_TextWriter.Write (text);
		}

		public override void WritePrimitive (string value)
		{
			m_TextWriter.Write (value);
		}
		#endregion
	}
}
