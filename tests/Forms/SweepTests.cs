using System.IO;
using Xunit;

public class SweepTests
{
	[Fact]
	public void BitPackedRecordKeepsTwelveBitsAndOneFlagOfItsMiddleWord()
	{
		var stream = new MemoryStream();
		var writer = new CompactWriter(stream);
		var record = new BitPackedRecord();
		record.SetFirstValue(1);
		record.SetPackedValue(5);
		record.SetLastValue(-2);
		record.SetPrimaryFlag(true);
		record.SetSecondaryFlag(true);
		record.WriteTo(writer);
		writer.Flush();
		Assert.Equal(new byte[] { 1, 0, 5, 0x40, 0xFE, 0xFF }, stream.ToArray());

		stream = new MemoryStream(new byte[] { 1, 0, 0xFF, 0xBF, 0xFE, 0xFF });
		var read = new BitPackedRecord();
		read.ReadFrom(new ExtendedBinaryReader(stream), 0);
		Assert.Equal((1, 0xFFF, -2), (read.GetFirstValue(), read.GetPackedValue(), read.GetLastValue()));
		Assert.False(read.GetPrimaryFlag());
		Assert.True(read.GetSecondaryFlag());
	}
}
