using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

public class LocatingTests
{
	// The registry layout that MsBuildLocator reads, under the stand-in texts of its hidden names:
	// a version key with the build-tools directory, and an install-directory key that names the
	// product kind.
	static readonly string Root = StringTable2.GetString(1680958473);
	static readonly string VersionKey = Path.Combine(Root, StringTable2.pzc(1680960358), "14.0");

	public LocatingTests() => ScratchRegistry.Use();

	[Fact]
	public void TheLocateJobFindsARegisteredToolchainOnAScratchTree()
	{
		string scratch = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		string product = Path.Combine(scratch, "Product");
		Directory.CreateDirectory(Path.Combine(product, "MSBuild", "Bin"));
		try
		{
			using (var machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
			using (var key = machine.CreateSubKey(VersionKey))
			{
				key.SetValue(StringTable2.GetString(1680958496), Path.Combine(product, "MSBuild", "Bin") + Path.DirectorySeparatorChar);
				using (var install = key.CreateSubKey(StringTable2.GetString(1680957848) + StringTable2.GetString(1680958559)))
					install.SetValue(StringTable2.GetString(1680957832), scratch);
			}

			var result = StartTests.Start("locate");
			Assert.Equal(0, result.ExitCode);
			Assert.Equal("14.0 " + product + " " + Feature.CanRunImmediately, result.Output.Trim());

			var tool = MsBuildLocator.SelectInstances(Talrono.FX.Math.Intervals.ValueInterval.Inclusive(new Version(14, 0), null), LocateOptions.None).Single();
			Assert.Equal(1, tool.GetDesignToolPriority());

			// A range without version 14 finds nothing, and a removed directory can no longer run.
			Assert.Equal("", StartTests.Start("locate", "15.0").Output);
			Directory.Delete(product, true);
			Assert.Equal(Feature.None, tool.Capability);
		}
		finally
		{
			using (var machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
				machine.DeleteSubKeyTree(Root, false);
			Directory.Delete(scratch, true);
		}
	}
}
