using System;

namespace Talrono.FX
{
	/// <summary>
	/// Reads integers from bytes in little-endian order, whatever the byte order of the machine.
	/// </summary>
	public static class LittleEndianBitConverter
	{
		public static int ToInt32(byte[] value, int startIndex)
		{
			return (int)ToUInt32(value, startIndex);
		}

		public static uint ToUInt32(byte[] value, int startIndex)
		{
			CheckRange(value, startIndex, sizeof(uint));
			return
				(uint)value[startIndex] |
				(uint)value[startIndex + 1] << 8 |
				(uint)value[startIndex + 2] << 16 |
				(uint)value[startIndex + 3] << 24;
		}

		public static long ToInt64(byte[] value, int startIndex)
		{
			CheckRange(value, startIndex, sizeof(long));
			return (long)((ulong)ToUInt32(value, startIndex) | (ulong)ToUInt32(value, startIndex + 4) << 32);
		}

		static void CheckRange(byte[] value, int startIndex, int size)
		{
			if (value == null)
				throw new ArgumentNullException(nameof(value));
			if (startIndex < 0 || startIndex > value.Length - size)
				throw new ArgumentOutOfRangeException(nameof(startIndex));
		}
	}
}
