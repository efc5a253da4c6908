using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Reading helpers over <see cref="BinaryReader"/>.
/// </summary>
static partial class BinaryExtensions
{
	/// <summary>
	/// Reads UTF-8 bytes up to a zero byte, which is read and dropped; the end of the stream ends
	/// the string too.
	/// </summary>
	public static string ReadNullTerminatedString(BinaryReader reader)
	{
		var bytes = new List<byte>();
		while (reader.BaseStream.Position < reader.BaseStream.Length)
		{
			byte b = reader.ReadByte();
			if (b == 0)
				break;
			bytes.Add(b);
		}
		return Encoding.UTF8.GetString(bytes.ToArray());
	}

	/// <summary>
	/// Reads the sixteen bytes of a <see cref="System.Guid"/> in the order
	/// <see cref="System.Guid.ToByteArray"/> writes them.
	/// </summary>
	public static System.Guid ReadGuid(BinaryReader reader)
	{
		return new System.Guid(reader.ReadBytes(16));
	}
}
