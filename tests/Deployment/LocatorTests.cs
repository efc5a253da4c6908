using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Talrono.FX.IO.Vfs;
using Xunit;

public class LocatorTests : IDisposable
{
	readonly string m_Root = Path.Combine(Path.GetTempPath(), "locator-" + Guid.NewGuid().ToString("N"));

	public LocatorTests() => Directory.CreateDirectory(m_Root);

	public void Dispose() => Directory.Delete(m_Root, true);

	string Make(params string[] parts)
	{
		var path = Path.Combine(new[] { m_Root }.Concat(parts).ToArray());
		Directory.CreateDirectory(path);
		return path;
	}

	[Fact]
	public void AnSdkNamedByTheEnvironmentIsFoundWithItsNewestProductVersion()
	{
		var root = Make("sdk");
		File.WriteAllText(Path.Combine(root, ResourceStrings.Get(-939558743)), "");
		Make("sdk", "shared", "Evsatia.NET.App", "1.2.3");
		Make("sdk", "shared", "Evsatia.NET.App", "1.10.0-beta");
		Make("sdk", "shared", "Evsatia.NET.App", "not-a-version");
		var variable = ResourceStrings.Get(-939558583);
		Environment.SetEnvironmentVariable(variable, root);
		try
		{
			var sdk = InstallationLocator.EnumerateSdks(ProviderKind.None).First();

			Assert.Equal(root, sdk.GetRootPath());
			Assert.Equal("1.10.0-beta", sdk.GetVersion().ToString());
			Assert.Equal(SearchSources.Environment, sdk.GetSources());
			Assert.Equal(RuntimeInformation.OSArchitecture, sdk.GetArchitecture());
		}
		finally
		{
			Environment.SetEnvironmentVariable(variable, null);
		}
	}

	[Fact]
	public void AFolderWithoutProductVersionsIsNoPackage()
	{
		Make("empty", "shared", "Evsatia.NET.App");
		Assert.Null(PackageLocator.FindPackageAtPath(FileSystemView.Local, Path.Combine(m_Root, "empty")));
		Assert.Throws<InstallationException>(() => PackageLocator.FindPackageOrThrow(FileSystemView.Local, m_Root));
	}

	[Fact]
	public void AnExecutableIsSearchedInTheGivenFoldersThenOnTheSearchPath()
	{
		var bin = Make("bin");
		var tool = Path.Combine(bin, "tool");
		File.WriteAllText(tool, "");

		Assert.Equal(new[] { tool }, FileSearch.SearchExecutableInPaths("tool", new[] { bin, bin }).ToArray());
		// A name with a folder part is looked up in that folder only.
		Assert.Equal(new[] { tool }, FileSearch.SearchExecutableInPaths(tool, new[] { m_Root }).ToArray());
		Assert.Empty(FileSearch.SearchExecutableInPaths("", null));
		Assert.Throws<ArgumentNullException>(() => FileSearch.SearchExecutableInPaths(null, null));
	}

	[Fact]
	public void TheVersionTreeListsNumberedRevisionsOnly()
	{
		foreach (var name in new[] { "3", "07", "1", "+4", ".refs" })
			Make("tools", "versions.15", name);
		var tree = ManifestReader.CreateProvider(new ToolLocation(Path.Combine(m_Root, "tools"), "locator", ProbeFlags.None));

		var entries = tree.Enumerate(EnumerationFlags.None).OrderBy(x => x.Index).ToArray();

		Assert.Equal(new[] { "versions.15.3", "versions.15.7" }, entries.Select(x => x.ToString()).ToArray());
		Assert.Equal(Path.Combine(m_Root, "tools", "versions.15", "3"), tree.GetPath(entries[0]));
		Assert.Throws<DirectoryNotFoundException>(() => tree.GetPath(new DirectoryEntry("versions.15", 9)));
	}

	[Fact]
	public void SdksAreOrderedByVersionThenByTheProcessArchitecture()
	{
		string Sdk(string name, string version)
		{
			var root = Make(name);
			File.WriteAllText(Path.Combine(root, ResourceStrings.Get(-939558743)), "");
			Make(name, "shared", "Evsatia.NET.App", version);
			return root;
		}
		var variables = new[] { ResourceStrings.Get(-939558583), ResourceStrings.Get(-939558553) };
		try
		{
			Environment.SetEnvironmentVariable(variables[0], Sdk("native", "2.0.0"));
			Environment.SetEnvironmentVariable(variables[1], Sdk("x86", "3.0.0"));
			var sdks = InstallationLocator.EnumerateSdks(ProviderKind.None).ToArray();
			Assert.Equal(new[] { Architecture.X86, RuntimeInformation.OSArchitecture }, sdks.Select(x => x.GetArchitecture()).ToArray());

			Environment.SetEnvironmentVariable(variables[1], Sdk("x86-old", "2.0.0"));
			sdks = InstallationLocator.EnumerateSdks(ProviderKind.None).ToArray();
			Assert.Equal(new[] { RuntimeInformation.OSArchitecture, Architecture.X86 }, sdks.Select(x => x.GetArchitecture()).ToArray());
		}
		finally
		{
			foreach (var variable in variables)
				Environment.SetEnvironmentVariable(variable, null);
		}
	}
}
