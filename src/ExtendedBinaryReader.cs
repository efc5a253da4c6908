/*
 * Reads a one-byte tag, then returns 0, 1 or -1 for tags 1 to 3, an Int32 times one millionth for
 * tag 4, or a full eight-byte double for tag 5.
 */
using System.IO;

sealed class ExtendedBinaryReader : BinaryReader
{
	public ExtendedBinaryReader(Stream input)
		: base(input)
	{
	}

	public double ReadCompactDouble()
	{
		var type = ReadByte();
		switch (type)
		{
			case 0x1:
				return 0;

			case 0x2:
				return 1;

			case 0x3:
				return -1;

			case 0x4:
				return ReadScaledDouble();

			case 0x5:
				return base.ReadDouble();
		}
		throw new InvalidDataException(StringTable4.Get(-661736680));
	}

	public int ReadPackedInt()
	{
		return Read7BitEncodedInt();
	}

	internal double ReadScaledDouble()
	{
		// For example, a stored 2500000 reads back as 2.5.
		return ReadInt32() * 0.000001;
	}
}
