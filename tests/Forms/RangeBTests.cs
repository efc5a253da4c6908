using System.IO;
using Xunit;

public class RangeBTests
{
	[Fact]
	public void RecordsReadBackTheirFieldsInTheOrderAndWidthTheyWrite()
	{
		var stream = new MemoryStream();
		var writer = new CompactWriter(stream);
		var pair = new IntPairMessage();
		pair.SetFirst(7);
		pair.SetSecond(-9);
		pair.WriteTo(writer);
		var value = new ShortRecord3();
		value.SetShortValue(-300);
		value.WriteTo(writer);
		writer.Flush();
		Assert.Equal(10, stream.Length);

		stream.Position = 0;
		var reader = new ExtendedBinaryReader(stream);
		var pairRead = new IntPairMessage();
		pairRead.ReadFrom(reader, 0);
		var valueRead = new ShortRecord3();
		valueRead.ReadFrom(reader, 100);
		Assert.Equal((7, -9), (pairRead.GetFirst(), pairRead.GetSecond()));
		Assert.Equal(-300, valueRead.GetShortValue());
		Assert.Equal(stream.Length, stream.Position);
	}
}
