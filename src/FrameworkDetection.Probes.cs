using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Talrono.FX.Math.Intervals;
using RA = System.Runtime.InteropServices.Architecture;

// The rest of FrameworkDetection (the other src/FrameworkDetection*.cs): the registry probes
// behind Enumerate. Each architecture entry (Win32Entry, X64Entry, Arm64Entry) names the setup
// key of the frameworks in its registry view; under it each release has its key ("v4\Full",
// "v3.5", "v2.0.50727", ...) with the folder of its binaries ("InstallPath") and, from 4.5 on, the
// release number ("Release"). A framework counts when its x86 folder exists.
static partial class FrameworkDetection
{
	// Built on use: static fields of the other parts may not be set yet when this part's are.
	static RegistryTarget[] Entries => new[] { Win32Entry, X64Entry, Arm64Entry };

	/// <summary>
	/// Release numbers of the in-place updates of 4.0, each the lowest number of its version.
	/// </summary>
	static (Version Version, int Release)[] Releases => new[]
	{
		(FrameworkVersions.GetVersion45(), 378389),
		(FrameworkVersions.GetVersion451(), 378675),
		(FrameworkVersions.GetVersion452(), 379893),
		(FrameworkVersions.GetVersion46(), 393295),
		(FrameworkVersions.GetVersion461(), 394254),
		(FrameworkVersions.GetVersion462(), 394802),
		(FrameworkVersions.GetVersion47(), 460798),
		(FrameworkVersions.GetVersion471(), 461308),
		(FrameworkVersions.GetVersion472(), 461808),
		(FrameworkVersions.GetVersion48(), 528040),
		BuildInfo
	};

	const string CurrentKey = @"v4\Full";

	static bool TryProbe(in ValueInterval<Version> versions, Func<ValueInterval<Version>, IRuntimeEntry?> probe, out IRuntimeEntry entry)
	{
		entry = probe(versions)!;
		return entry != null;
	}

	/// <summary>
	/// The newest of the versions that is installed; the older installed ones become its parents.
	/// </summary>
	static bool TryProbeNewest(IEnumerable<Version> versions, out IRuntimeEntry entry)
	{
		IRuntimeEntry? found = null;
		foreach (var version in versions.OrderBy(x => x))
			found = Probe(version, GetKeyName(version), null, found) ?? found;

		entry = found!;
		return found != null;
	}

	/// <summary>
	/// 4.5 and later: the release number of the 4.0 key tells the version.
	/// </summary>
	static IRuntimeEntry? ProbeByRelease(ValueInterval<Version> versions)
	{
		int? release = ReadValue(Win32Entry, CurrentKey, "Release") as int?;
		if (release == null)
			return null;

		var version = Releases.LastOrDefault(x => x.Release <= release.Value).Version;
		return version == null ? null : Probe(version, CurrentKey, release, null);
	}

	/// <summary>
	/// 1.0, which has a key of its own.
	/// </summary>
	static IRuntimeEntry? ProbeVersion10(ValueInterval<Version> versions) =>
		Probe(FrameworkVersions.GetVersion10(), GetKeyName(FrameworkVersions.GetVersion10()), null, null);

	static string GetKeyName(Version version)
	{
		if (version.Major == 4 && version.Minor == 0)
			return CurrentKey;
		if (version.Major == 1 && version.Minor == 1)
			return "v1.1.4322";
		if (version.Major == 2)
			return "v2.0.50727";
		return "v" + version.ToString(2);
	}

	static IRuntimeEntry? Probe(Version version, string keyName, int? release, IRuntimeEntry? parent)
	{
		// 4.0 itself is only there when no in-place update replaced it.
		if (keyName == CurrentKey && release == null && ReadValue(Win32Entry, keyName, "Release") != null)
			return null;

		var directories = new Dictionary<RA, string>();
		foreach (var target in Entries)
		{
			if (ReadValue(target, keyName, "InstallPath") is string directory && Directory.Exists(directory))
				directories[target.Architecture] = directory;
		}

		if (!directories.ContainsKey(RA.X86))
			return null;

		var clrVersion = version.Major >= 4 ? new Version(4, 0, 30319) : version.Major >= 2 ? new Version(2, 0, 50727) : version;
		return new ArchitectureResolver(directories, clrVersion, "machine.config", version, parent);
	}

	static object? ReadValue(RegistryTarget target, string keyName, string valueName)
	{
		using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, target.View);
		using var key = baseKey.OpenSubKey(target.Subkey + @"\" + keyName);
		return key?.GetValue(valueName);
	}

	sealed partial class FrameworkKey
	{
		Type EqualityContract() => typeof(FrameworkKey);

		bool AppendFields(StringBuilder sb)
		{
			sb.Append("Name = ").Append(Name);
			sb.Append(", Subkey = ").Append(Subkey);
			sb.Append(", Label = ").Append(Label);
			sb.Append(", Version = ").Append(Version);
			sb.Append(", IsDefault = ").Append(IsDefault);
			sb.Append(", Parent = ").Append(Parent);
			return true;
		}
	}
}
