using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Talrono.FX.Security.Cryptography;
using Xunit;

public class CryptographyTests
{
	[Fact]
	public void MersenneTwisterGivesTheReferenceSequenceAcrossCalls()
	{
		using var rng = new MersenneTwisterManaged(5489);
		// The first outputs of MT19937 seeded with 5489.
		Assert.Equal(3499211612u, rng.NextUInt32());
		Assert.Equal(581869302u, rng.NextUInt32());
		// And the first of MT19937 seeded with the array 0x123, 0x234, 0x345, 0x456.
		using var fromArray = new MersenneTwisterManaged(new[] { 0x123, 0x234, 0x345, 0x456 });
		Assert.Equal(1067595299u, fromArray.NextUInt32());

		// Bytes asked for in pieces continue one stream.
		using var whole = new MersenneTwisterManaged(7);
		using var pieces = new MersenneTwisterManaged(7);
		var expected = new byte[9];
		whole.GetBytes(expected);
		var first = new byte[2];
		var second = new byte[7];
		pieces.GetBytes(first);
		pieces.GetBytes(second);
		Assert.Equal(expected, first.Concat(second).ToArray());
	}

	[Fact]
	public void AnUninitializedMersenneTwisterRefusesToGenerate()
	{
		using var rng = new MersenneTwisterManaged();
		Assert.Throws<InvalidOperationException>(() => rng.NextInt32());
	}

	[Fact]
	public void WrappedGeneratorsGiveNonZeroBytesAndShuffleChangesTheOrder()
	{
		using var rng = SynchronizedRng.Wrap(new NonZeroRng(new HashedRng(new MersenneTwisterManaged(1), SHA256.Create())));
		Assert.Same(rng, SynchronizedRng.Wrap(rng));
		Assert.DoesNotContain((byte)0, rng.NextBytes(4096));

		using var shuffle = new NonZeroShuffleAlgorithm(ShuffleAlgorithm.Create());
		var items = Enumerable.Range(0, 3).ToArray();
		var shuffled = shuffle.Shuffle(items, rng).ToArray();
		Assert.NotEqual(items, shuffled);
		Assert.Equal(items, shuffled.OrderBy((i) => i));

		// One item has no other order; it comes back as it is.
		var single = Task.Run(() => shuffle.Shuffle(new[] { 7 }, rng).ToArray());
		Assert.True(single.Wait(5000));
		Assert.Equal(new[] { 7 }, single.Result);
	}

	[Fact]
	public void ARangeWiderThanInt32MaxValueStaysInItsBounds()
	{
		using var rng = new MersenneTwisterManaged(1);
		for (int i = 0; i < 100; i++)
			Assert.InRange(rng.Next(-2000000000, 2000000000), -2000000000, 1999999999);
	}

	[Fact]
	public void PositionalAlgorithmDecryptsFromAnyPosition()
	{
		using PositionalSymmetricAlgorithm algorithm = new CounterModeAes();
		byte[] data = Encoding.ASCII.GetBytes("positional data that spans more than two blocks");
		byte[] encrypted = algorithm.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
		Assert.NotEqual(data, encrypted);
		Assert.Equal(data, algorithm.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length));

		var decryptor = algorithm.CreateDecryptor();
		decryptor.Position = 21;
		Assert.Equal(data.Skip(21), decryptor.TransformFinalBlock(encrypted, 21, encrypted.Length - 21));
	}
}
