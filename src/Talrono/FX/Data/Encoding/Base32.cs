using System;
using System.Text;

namespace Talrono.FX.Data.Encoding
{
	/// <summary>
	/// The Base32 encoding of RFC 4648: upper-case letters and the digits 2-7, five bits a
	/// character, padded with '=' to a multiple of eight characters.
	/// </summary>
	public static class Base32
	{
		const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

		public static string GetString(byte[] data) => GetString(data, DataEncodingOptions.None);

		public static string GetString(byte[] data, DataEncodingOptions options)
		{
			if (data is null)
				throw new ArgumentNullException(nameof(data));

			var sb = new StringBuilder((data.Length + 4) / 5 * 8);
			int buffer = 0;
			int bits = 0;
			foreach (var b in data)
			{
				buffer = (buffer << 8) | b;
				bits += 8;
				while (bits >= 5)
				{
					bits -= 5;
					sb.Append(Alphabet[(buffer >> bits) & 31]);
				}
			}
			if (bits > 0)
				sb.Append(Alphabet[(buffer << (5 - bits)) & 31]);

			if ((options & DataEncodingOptions.NoPadding) == 0)
			{
				while (sb.Length % 8 != 0)
					sb.Append('=');
			}

			return sb.ToString();
		}
	}
}
