using System;
using System.IO;
using System.Text;

namespace Talrono.FX.Console
{
	/// <summary>
	/// A text writer that passes what it is given on to the writer it decorates.
	/// </summary>
	public class MoreTextWriter : TextWriter
	{
		TextWriter? m_BaseTextWriter;

		public TextWriter BaseTextWriter
		{
			get => m_BaseTextWriter ?? throw new InvalidOperationException();
			set => m_BaseTextWriter = value ?? throw new ArgumentNullException(nameof(value));
		}

		public override Encoding Encoding => BaseTextWriter.Encoding;

		public override void Write(char value) => BaseTextWriter.Write(value);

		public override void Write(string? value) => BaseTextWriter.Write(value);

		public override void Flush() => BaseTextWriter.Flush();
	}
}
