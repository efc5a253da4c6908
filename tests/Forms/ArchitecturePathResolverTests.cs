using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

public class ArchitecturePathResolverTests
{
	[Fact]
	public void Arm64FallsBackToX64ThenEverythingToTheNeutralDefault()
	{
		string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		string neutral = Path.Combine(root, "any"), x64 = Path.Combine(root, "x64");
		Directory.CreateDirectory(neutral);
		Directory.CreateDirectory(x64);
		File.WriteAllText(Path.Combine(x64, "native.dll"), "");
		try
		{
			var resolver = new ArchitecturePathResolver(new Dictionary<Architecture?, string> { [Architecture.X64] = x64, [Architecture.X86] = Path.Combine(root, "x86") }.WithNeutral(neutral));

			Assert.Equal(neutral, resolver.DefaultPath);
			Assert.Equal(Path.Combine(x64, "native.dll"), resolver.GetPath("native.dll", Architecture.Arm64));
			Assert.Equal(Path.Combine(neutral, "native.dll"), resolver.GetPath("native.dll", Architecture.X86));
			Assert.Throws<InternalErrorException>(() => new ArchitecturePathResolver(new Dictionary<Architecture?, string> { [Architecture.X86] = x64, [Architecture.Arm] = x64 }));
		}
		finally
		{
			Directory.Delete(root, true);
		}
	}
}

static class NeutralEntry
{
	/// <summary>
	/// A dictionary takes no null key, so the neutral entry is added through a list of pairs.
	/// </summary>
	public static IReadOnlyDictionary<Architecture?, string> WithNeutral(this Dictionary<Architecture?, string> entries, string neutral)
	{
		var all = new Talrono.FX.Collections.Generic.AssociativeArray<Architecture?, string>(entries.Count + 1);
		foreach (var entry in entries)
			all.Add(entry.Key, entry.Value);
		all.Add(null, neutral);
		return all;
	}
}
