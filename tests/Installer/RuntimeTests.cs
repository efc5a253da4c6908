using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using Talrono.FX.Math.Intervals;
using Xunit;

public class RuntimeTests : IDisposable
{
	readonly string m_Root = Path.Combine(Path.GetTempPath(), "runtime-" + Guid.NewGuid().ToString("N"));

	public RuntimeTests()
	{
		ScratchRegistry.Use();
		Directory.CreateDirectory(m_Root);
	}

	public void Dispose()
	{
		Directory.Delete(m_Root, true);
		using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
		baseKey.DeleteSubKeyTree(TextTable.jt(1291589983), false);
	}

	string Folder(string name) => Directory.CreateDirectory(Path.Combine(m_Root, name)).FullName;

	string Script(string folder, string name, string body)
	{
		var path = Path.Combine(folder, name);
		File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
		Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
		return path;
	}

	static void Register(string keyName, string folder, int? release = null)
	{
		using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
		using var key = baseKey.CreateSubKey(TextTable.jt(1291589983) + @"\" + keyName);
		key.SetValue("InstallPath", folder);
		if (release != null)
			key.SetValue("Release", release.Value);
	}

	[Fact]
	public void InstalledFrameworksAreFoundNewestFirstWithTheirOlderRuntimes()
	{
		Register(@"v4\Full", Folder("v4"), 528040);
		Register("v3.5", Folder("v3.5"));
		Register("v2.0.50727", Folder("v2.0"));
		Register("v1.1.4322", Path.Combine(m_Root, "gone"));

		var all = FrameworkDetection.Enumerate(ValueInterval.Infinite<Version>(), QueryOptions.IncludeParents).ToArray();
		Assert.Equal(new[] { "4.8", "3.5", "2.0" }, all.Select(x => x.Configuration.Version.ToString()).ToArray());
		Assert.Equal(Path.Combine(m_Root, "v4"), all[0].GetName());

		var newest = FrameworkDetection.Enumerate(ValueInterval.Inclusive(new Version(2, 0), new Version(3, 5)), QueryOptions.None);
		Assert.Equal(new[] { "3.5" }, newest.Select(x => x.Configuration.Version.ToString()).ToArray());

		Assert.Equal(new Version(4, 8), new RuntimeTarget(new Version(4, 5, 2), "target").Version);
		Assert.Throws<InvalidOperationException>(() => new RuntimeTarget(new Version(1, 0), "target").Version);
		Assert.Throws<InvalidOperationException>(() => RuntimeTarget.ComputeInterval(new Version(3, 0)));
	}

	[Fact]
	public void TheRuntimeInstallerRunsTheSetupToolWithItsOptions()
	{
		var bin = Folder("bin");
		var entry = new ArchitectureResolver(new System.Collections.Generic.Dictionary<Architecture, string> { [Architecture.X86] = bin }, new Version(4, 0), "machine.config", new Version(4, 8), null);
		var log = Path.Combine(m_Root, "arguments");
		Script(bin, TextTable.GetString(1291591108), "echo \"$@\" > \"" + log + "\"");
		var installer = (RuntimeInstaller)RuntimeSources.Create(entry);
		installer.SetQuiet(true);
		installer.Channel = "stable";

		installer.InstallAsync("package", true, 2, CancellationToken.None);

		Assert.Equal(
			string.Join(" ", TextTable.GetString(1291586747), "package", TextTable.GetString(1291590209), TextTable.GetString(1291591070) + "stable",
				TextTable.GetString(1291591153), TextTable.GetString(1291591136), TextTable.GetString(1291591122)),
			File.ReadAllText(log).Trim());
		Assert.Throws<ArgumentOutOfRangeException>(() => installer.InstallAsync("package", true, 4, CancellationToken.None));
		Assert.Throws<OperationCanceledException>(() => installer.InstallVersionAsync(1, new CancellationToken(true)));

		Script(bin, TextTable.GetString(1291591108), "echo '  it failed  '; exit 3");
		var failure = Assert.Throws<InstallException>(() => installer.InstallEnabledAsync(false, CancellationToken.None));
		Assert.Equal("it failed", failure.Message);
	}

	[Fact]
	public void AReleaseToolGetsItsInputEncodedOnItsStandardInput()
	{
		var folder = Folder("release");
		var log = Path.Combine(m_Root, "input");
		var tool = Script(folder, "tool", "echo \"$1\" > \"" + log + "\"; cat >> \"" + log + "\"; exit 5");

		Assert.Equal(5, ProcessRunner.RunProcess(new RelativeToolPath(folder, tool), "hello", null));
		Assert.Equal("b64\n" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("hello")), File.ReadAllText(log));
		Assert.Throws<RuntimeLookupException>(() => ReleaseCatalog.Current());
	}
}
