using System.IO;
using System.Text;

/// <summary>
/// Reads UTF-8 lines byte by byte, so the stream position is always the start of the next line.
/// </summary>
sealed partial class StreamReaderHolder
{
	public long GetPosition() => _reader.BaseStream.Position;

	/// <summary>
	/// A line ends at '\n' (a '\r' before it is dropped); <c>null</c> at the end of the stream.
	/// </summary>
	public string? ReadLine()
	{
		var bytes = new MemoryStream();
		int b;
		while ((b = _reader.BaseStream.ReadByte()) != -1 && b != '\n')
			bytes.WriteByte((byte)b);

		if (b == -1 && bytes.Length == 0)
			return null;

		var line = Encoding.UTF8.GetString(bytes.GetBuffer(), 0, (int)bytes.Length);
		return line.EndsWith("\r") ? line.Substring(0, line.Length - 1) : line;
	}
}
