using System;
using System.IO;
using System.Security.Cryptography;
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

	sealed class CopyingTransform : RawStream
	{
		public override bool IsPublicOnly() => false;
		public override int GetBlockSize() => 16;
		public override int GetKeySize() => 16;
		public override int Transform(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random)
		{
			Buffer.BlockCopy(input, inputOffset, output, outputOffset, inputCount);
			return inputCount;
		}
		public override void Dispose()
		{
		}
	}

	[Fact]
	public void PaddedCipherTransformTakesThePayloadAfterAtLeastEightPaddingBytes()
	{
		var transform = new PaddedCipherTransform(new CopyingTransform());
		var output = new byte[16];
		var block = new byte[] { 2, 9, 9, 9, 9, 9, 9, 9, 9, 0, 1, 2, 3, 4, 5, 6 };
		Assert.Equal(6, transform.Transform(block, 0, 16, output, 0, null));
		Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, new ArraySegment<byte>(output, 0, 6));

		var shortPadding = new byte[] { 2, 9, 9, 9, 9, 9, 9, 9, 0, 1, 2, 3, 4, 5, 6, 7 };
		Assert.Throws<InvalidOperationException>(() => transform.Transform(shortPadding, 0, 16, output, 0, null));
		var wrongMarker = (byte[])block.Clone();
		wrongMarker[0] = 1;
		Assert.Throws<InvalidOperationException>(() => transform.Transform(wrongMarker, 0, 16, output, 0, null));
	}
}
