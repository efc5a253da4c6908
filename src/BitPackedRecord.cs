/*
 * Holds three 16-bit values and two flags that are read and written as three consecutive Int16s,
 * where the middle one packs a 12-bit value together with both flags in its high bits.
 */
using System.Runtime.CompilerServices;

internal sealed class BitPackedRecord : RecordBase2, IFlagRecord
{
	private short firstValue;

	private short packedValue;

	private short lastValue;

	private bool secondaryFlag;

	private bool primaryFlag;

	public short GetFirstValue()
	{
		return firstValue;
	}

	public void SetFirstValue(short value)
	{
		firstValue = value;
	}

	[SpecialName]
	public short GetPackedValue()
	{
		return packedValue;
	}

	public void SetPackedValue(short value)
	{
		packedValue = value;
	}

	[SpecialName]
	public short GetLastValue()
	{
		return lastValue;
	}

	public void SetLastValue(short value)
	{
		lastValue = value;
	}

	[FlagAttribute((byte)1)]
	public override void ReadFrom(ExtendedBinaryReader reader, int version)
	{
		SetFirstValue(reader.ReadInt16());
		short packed = reader.ReadInt16();
		SetLastValue(reader.ReadInt16());
		// Bits 0–11 hold the value, bit 14 the primary flag and bit 13 the secondary flag; 0x6123
		// gives value 0x123 with both flags true, and bits 12 and 15 are dropped.
		SetPackedValue((short)(packed & 0xFFF));
		SetPrimaryFlag((packed & 0x4000) == 16384);
		SetSecondaryFlag((packed & 0x2000) == 8192);
	}

	[FlagAttribute((byte)1)]
	public override void WriteTo(CompactWriter writer)
	{
		writer.Write(GetFirstValue());
		short packed = GetPackedValue();
		// Only one flag bit is written, with primary taking precedence, so a record that has both
		// flags set reads back with the secondary flag false.
		if (GetPrimaryFlag())
		{
			packed = (short)(packed | 0x4000);
		}
		else if (GetSecondaryFlag())
		{
			packed = (short)(packed | 0x2000);
		}
		writer.Write(packed);
		writer.Write(GetLastValue());
	}

	[SpecialName]
	public bool GetSecondaryFlag()
	{
		return secondaryFlag;
	}

	public void SetSecondaryFlag(bool value)
	{
		secondaryFlag = value;
	}

	[SpecialName]
	public bool GetPrimaryFlag()
	{
		return primaryFlag;
	}

	public void SetPrimaryFlag(bool value)
	{
		primaryFlag = value;
	}
}
