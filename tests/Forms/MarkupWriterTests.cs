using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class MarkupWriterTests
{
	static List<ListingKind> KindsWritten(byte[] data)
	{
		var kinds = new List<ListingKind>();
		using var reader = new ExtendedBinaryReader(new MemoryStream(data));
		while (reader.BaseStream.Position < data.Length)
		{
			kinds.Add((ListingKind)reader.ReadByte());
			reader.ReadPackedInt();
			reader.ReadPackedInt();
			reader.ReadPackedInt();
		}
		return kinds;
	}

	[Fact]
	public void TheRecordsOfAKeyedElementAreHeldBackUntilTheElementAroundItCloses()
	{
		var stream = new MemoryStream();
		using (var writer = new MarkupBinaryWriter(stream, new BuildContext(), false, false, false))
		{
			writer.WriteHeader(false, 1, 1);
			writer.WriteElementStart(null, null, false, true, null, null, 2, 1);
			writer.WriteDeferredElement(null, null, false, true, null, null, 3, 1);
			writer.WriteKeyRecord("key", 3, 5);
			writer.WriteElementStart(null, null, false, true, null, null, 4, 1);
			writer.WriteClosingRecord(4, 9);
			writer.WriteEndRecord(5, 1);
			writer.WriteClosingRecord(6, 1);
			writer.WriteLineRecord(7, 1);
			writer.Commit();
		}

		// The key goes out at once; the keyed element and its content follow it only when the
		// outer element closes.
		Assert.Equal(new[]
		{
			ListingKind.DocumentStart, ListingKind.ElementStart, ListingKind.ContentStart, ListingKind.Key,
			ListingKind.KeyElementStart, ListingKind.ElementStart, ListingKind.ElementEnd, ListingKind.KeyElementEnd,
			ListingKind.ElementEnd, ListingKind.DocumentEnd,
		}, KindsWritten(stream.ToArray()).ToArray());
	}

	[Fact]
	public void ASecondHeaderOrAClosingRecordOutsideAnElementIsRefused()
	{
		using var writer = new MarkupBinaryWriter(new MemoryStream(), new BuildContext(), false, false, false);
		writer.WriteHeader(false, 1, 1);
		Assert.Throws<InvalidOperationException>(() => writer.WriteHeader(false, 1, 1));
		Assert.Throws<InvalidOperationException>(() => writer.WriteClosingRecord(2, 1));
	}

	[Fact]
	public void APrefixMappedInAScopeGivesWayToTheOuterMappingWhenTheScopeCloses()
	{
		var map = new PrefixNamespaceMap();
		map["x"] = "outer";
		map.PushScope();
		map["x"] = "inner";
		map["y"] = "only inner";
		Assert.Equal("inner", map.GetNamespace("x"));
		map.PopScope();
		Assert.Equal("outer", map.GetNamespace("x"));
		Assert.Null(map.GetNamespace("y"));
		Assert.Equal(1, map.Count);
	}
}
