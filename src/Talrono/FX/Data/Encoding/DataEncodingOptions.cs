using System;

namespace Talrono.FX.Data.Encoding
{
	/// <summary>
	/// Options of a text encoding of binary data.
	/// </summary>
	[Flags]
	public enum DataEncodingOptions
	{
		None = 0,

		/// <summary>
		/// Leaves out the trailing '=' padding characters.
		/// </summary>
		NoPadding = 1,
	}
}
