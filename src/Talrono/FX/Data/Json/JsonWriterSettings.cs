using System.Text;

namespace Talrono.FX.Data.Json
{
	/// <summary>
	/// Specifies a set of features to support on <see cref="JsonWriter"/> object created by the <see cref="JsonWriter.Create(System.IO.Stream,JsonWriterSettings)"/> method.
	/// </summary>
	public sealed class JsonWriterSettings
	{
		#region Options

		/// <summary>
		/// Gets or sets value indicating whether to indent elements.
		/// </summary>
		/// <value>
		/// <c>true</c> to write individual elements on new lines and indent; otherwise, <c>false</c>.
		/// </value>
		public bool Indent
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the string to use for indenting.
		/// </summary>
		public string IndentChars
		{
			get { return m_IndentChars; }
			set { m_IndentChars = value; }
		}

		/// <summary>
		/// The default indent is a single tab character.
		/// </summary>
		string m_IndentChars = @"	";

		/// <summary>
		/// Gets or sets a value indicating whether to close the underlying stream or
		/// <see cref="System.IO.TextWriter"/> when the <see cref="JsonWriter.Close"/>
		/// method is called.
		/// </summary>
		/// <value>
		/// <c>true</c> to close the underlying stream or <see cref="System.IO.TextWriter"/>
		/// when the <see cref="JsonWriter.Close"/> method is called; otherwise, <c>false</c>.
		/// </value>
		public bool CloseOutput
		{
			// When false, Close flushes the output but leaves it open, unless the writer opened
			// the output itself.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the character encoding to use.
		/// </summary>
		/// <value>
		/// The character encoding to use.
		/// </value>
		public System.Text.Encoding Encoding
		{
			// Left null by default; the value is passed to the output unchanged when the writer is
			// built.
			get;
			set;
		}
		#endregion

		#region Services

		internal JsonWriter ApplySettings (JsonWriter writer)
		{
			// The writer is returned unchanged, so Indent and IndentChars have no effect on the
			// output.
			return writer;
		}
		#endregion
	}
}
