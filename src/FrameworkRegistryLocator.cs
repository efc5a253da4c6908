/*
 * Finds framework installations recorded in the 32-bit view of the local machine registry whose
 * versions fall within a given interval. EnumerateAll returns nothing for an empty interval or on
 * non-Windows systems. Otherwise it normalizes the interval and, by default, orders the results
 * from highest to lowest version. NextPackage checks one version: it opens the registry key
 * formatted from that version and reads a version value and an install directory from it. It then
 * builds an InstallLocation that records the key it came from.
 */
using Talrono.FX.Math.Intervals;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

static partial class FrameworkRegistryLocator
{
    public static IEnumerable<IInstall> EnumerateAll(ValueInterval<Version> interval, EnumerateOptions options)
    {
        if (interval.IsEmpty)
            return Array.Empty<IInstall>();

        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            return Array.Empty<IInstall>();

        interval = KnownVersions.Normalize(ref interval);

        var r = Enumerate(interval);

        // Without the increasing flag, the enumerator's order is replaced by highest version
        // first.
        if ((options & EnumerateOptions.IncreasingPragma) == 0)
            r = r.OrderByDescending(i => i.Version);

        return r;
    }

    static IEnumerable<IInstall> Enumerate(ValueInterval<Version> interval)
    {
        return new VersionOverlapEnumerator()
        {
            Interval = interval
        };
    }

    static IInstall? NextPackage(Version version, in ValueInterval<Version> interval)
    {
        // Versions below the known minimum are rejected before any registry access.
        if (version < KnownVersions.GetMinimum())
            return null;

        using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        var keyPath = FormattableString.Invariant(FormattableStringFactory.Create(StringTable4.Get(-661651542), version));
        using var key1 = baseKey.OpenSubKey(keyPath);
        if (key1 is null)
            return null;

        if (!Version.TryParse(key1.GetValue(StringTable4.Get(-662416320)) as string, out var version1))
            return null;

        // The interval is checked against the version read from the registry, not the version
        // passed in.
        if (!interval.Contains(version1))
            return null;

        using var key2 = key1.OpenSubKey(StringTable4.Get(-661952088));
        var path2 = key2?.GetValue(StringTable4.Get(-661952088)) as string;
        if (string.IsNullOrEmpty(path2))
            return null;

        // A registered path whose directory does not exist on disk yields no install.
        if (!Directory.Exists(path2))
            return null;

        var location = new InstallLocation(path2, version1);
        location.AddItem(new RegistryLocation(location, RegistryView.Registry32, keyPath));
        return location;
    }
}
