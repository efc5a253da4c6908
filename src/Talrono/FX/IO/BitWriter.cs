using System.IO;
using System.Text;

namespace Talrono.FX.IO
{
	/// <summary>
	/// Writes numbers and bytes to a stream in little-endian order, the order every caller asks for.
	/// </summary>
	public class BitWriter : BinaryWriter
	{
		public BitWriter(Stream output)
			: base(output, Encoding.UTF8, true)
		{
		}
	}
}
