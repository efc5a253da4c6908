using System.Text;

namespace Talrono.FX.Console
{
	static class EncodingChecks
	{
		/// <summary>
		/// UTF-7, UTF-8, UTF-16 (both byte orders) and UTF-32 (both byte orders) are Unicode encodings.
		/// </summary>
		public static bool IsUnicodeEncoding(Encoding encoding) =>
			encoding.CodePage switch
			{
				65000 or 65001 or 1200 or 1201 or 12000 or 12001 => true,
				_ => false
			};
	}
}
