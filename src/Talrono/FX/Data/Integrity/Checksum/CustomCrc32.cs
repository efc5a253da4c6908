namespace Talrono.FX.Data.Integrity.Checksum
{
	/// <summary>
	/// A CRC-32 with the parameters given by the caller.
	/// </summary>
	public sealed class CustomCrc32 : Crc32
	{
		public CustomCrc32(uint polynomial, uint initialValue, bool reflectInput, bool reflectOutput, uint outputXor)
			: base(polynomial, initialValue, reflectInput, reflectOutput, outputXor)
		{
		}
	}
}
