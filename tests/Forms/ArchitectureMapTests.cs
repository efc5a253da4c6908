using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

public class ArchitectureMapTests
{
	[Fact]
	public void ARequestedArchitectureIsUsedOnlyWhereItsFileExistsElseTheProcessArchitecturesPath()
	{
		string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
		string native = Path.Combine(root, "native"), other = Path.Combine(root, "other");
		Directory.CreateDirectory(native);
		Directory.CreateDirectory(other);
		File.WriteAllText(Path.Combine(other, "present.dll"), "");
		Architecture otherArchitecture = RuntimeInformation.ProcessArchitecture == Architecture.Arm64 ? Architecture.X64 : Architecture.Arm64;
		try
		{
			var map = new ArchitectureMap(new Dictionary<Architecture, IEnumerable<string>>
			{
				[otherArchitecture] = new[] { other },
				[RuntimeInformation.ProcessArchitecture] = new[] { native },
			});

			Assert.Equal(Path.Combine(other, "present.dll"), map.GetPath("present.dll", otherArchitecture));
			Assert.Equal(Path.Combine(native, "missing.dll"), map.GetPath("missing.dll", otherArchitecture));
			Assert.Throws<TargetException>(() => new ArchitectureMap(new Dictionary<Architecture, IEnumerable<string>>()));
		}
		finally
		{
			Directory.Delete(root, true);
		}
	}
}
