using System;

namespace Talrono.FX.Data.Encoding
{
	/// <summary>
	/// The URL- and file-name-safe Base64 encoding of RFC 4648: '-' and '_' in place of '+' and
	/// '/', without padding.
	/// </summary>
	public static class Base64Url
	{
		public static string GetString(ReadOnlySpan<byte> data) =>
			Convert.ToBase64String(data.ToArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
	}
}
