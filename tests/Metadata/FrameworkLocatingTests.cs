using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Xunit;

public class FrameworkLocatingTests
{
	// The registry layout that FrameworkLocator reads for the 4.x line, under the stand-in texts of
	// its hidden names: a version key with the product version and an install path for each
	// architecture.
	static readonly string VersionKey = string.Format(StringTable2.GetString(1680951859), new Version(4, 0));
	static readonly string PathValue = StringTable2.GetString(1680951837);

	public FrameworkLocatingTests() => ScratchRegistry.Use();

	[Fact]
	public void TheFourLineGivesTheReleaseOfItsProductVersionAndArm64OnlyFrom481()
	{
		string scratch = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		string x64 = Path.Combine(scratch, "x64"), arm64 = Path.Combine(scratch, "arm64");
		Directory.CreateDirectory(x64);
		Directory.CreateDirectory(arm64);
		try
		{
			using (var machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
			using (var key = machine.CreateSubKey(VersionKey))
			{
				key.SetValue(PathValue + StringTable2.GetString(1680951998), x64);
				key.SetValue(PathValue + StringTable2.GetString(1680951971), arm64);
				key.SetValue(StringTable2.GetString(1680954812), "4.8.09032");
			}

			// The job reads the registry on Windows only; elsewhere it lists nothing.
			if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
			{
				var result = StartTests.Start("frameworks");
				Assert.Equal((0, ""), (result.ExitCode, result.Output));
			}

			var install = FrameworkLocator.CreateVersionInstall(new Version(4, 0));
			Assert.Equal(new Version(4, 0), install.Version);
			Assert.Equal(new Version(4, 8, 1), install.Component.Version);
			var location = ((SourceBase)install.Component).Location;
			Assert.Equal(x64, location.GetDirectory(Architecture.X64));
			Assert.Equal(arm64, location.GetDirectory(Architecture.Arm64));

			// 4.8 (product version 4.8.4084) has no Arm64 build, so that path is not read.
			using (var machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
			using (var key = machine.CreateSubKey(VersionKey))
				key.SetValue(StringTable2.GetString(1680954812), "4.8.04084");
			install = FrameworkLocator.CreateVersionInstall(new Version(4, 0));
			Assert.Equal(new Version(4, 8), install.Component.Version);
			Assert.Null(((SourceBase)install.Component).Location.GetDirectory(Architecture.Arm64));

			// An install directory that is gone is no install.
			Directory.Delete(scratch, true);
			Assert.Null(FrameworkLocator.CreateVersionInstall(new Version(4, 0)));
		}
		finally
		{
			using (var machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
				machine.DeleteSubKeyTree(VersionKey, false);
			if (Directory.Exists(scratch))
				Directory.Delete(scratch, true);
		}
	}
}
