/*
 * Finds installed framework locations on Windows by reading HKLM registry values in the 32-bit,
 * 64-bit or default views, keeping only paths whose directories exist. GetInstalledFrameworks
 * scans a version interval, removes duplicate installs, stamps each install with version flags,
 * and sorts newest first unless Raw is set. The product factories share GetArchPaths, which builds
 * a per-architecture path map for each registry key; that map is wrapped with a fixed version and
 * the product. On other operating systems nothing is read and an empty sequence comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using Microsoft.Win32;

using Talrono.FX;
using Talrono.FX.Collections.Generic;
using Talrono.FX.Linq;
using Talrono.FX.Math.Intervals;

static partial class FrameworkLocator
{
    /// <summary>
    /// Null off Windows. On Windows it appends a fixed subfolder to the 32-bit Program Files
    /// folder.
    /// </summary>
    public static string? ProgramFilesDirectory => RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), StringTable2.GetString(1680952144)) : null;

    public static IEnumerable<IFormatterSource> GetInstalledFrameworks(ValueInterval<Version> range, LocatorOptions options)
    {
        // An empty range returns before any scan happens, and so does a non-Windows OS.
        if (range.IsEmpty)
            return [];

        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            return [];

        IEnumerable<FrameworkInstall> installs = ScanIntervals((Interval<Version>)range, options);
        // The foreach below and the caller both enumerate this sequence. The flags set in the loop
        // must stay on the objects the caller receives, which relies on the scan results being
        // cached here rather than recomputed.
        installs = installs.Memoize();
        installs = installs.DistinctBy(GetDistinctKey);

        foreach (var install in installs)
            ApplyFlags(install, options);

        // Sorting uses GetEffectiveVersion, so installs flagged LegacyVersion are placed by their
        // remapped version.
        if ((options & LocatorOptions.Raw) == 0)
            installs = installs.OrderByDescending(GetEffectiveVersion);

        return installs;
    }

    /// <summary>
    /// Marks a component version of 4.8 whose build is absent (-1) or 1 as Net48. For example, 4.8
    /// and 4.8.1 match but 4.8.2 does not. LegacyVersion is added only when neither Raw nor
    /// NoLegacyMapping is set. The new flags are ORed onto the existing ones and never clear them.
    /// </summary>
    static void ApplyFlags(FrameworkInstall install, LocatorOptions options)
    {
        var version = install.Component.Version;

        var flags = version.Major == 4 && version.Minor == 8 && (version.Build == -1 || version.Build == 1)
            ? TargetFlags.Net48
            : default;

        if ((options & (LocatorOptions.Raw | LocatorOptions.NoLegacyMapping)) == 0 && (flags & TargetFlags.Net48) != 0)
            flags |= TargetFlags.LegacyVersion;

        install.SetFlags(install.Flags | flags);
    }

    static Version GetEffectiveVersion(IFormatterSource source)
    {
        var version = source.Version;
        if ((source.Flags & TargetFlags.LegacyVersion) != 0)
        {
            var componentVersion = source.Component.Version;
            if (componentVersion.Major == 4 && componentVersion.Minor == 8)
                version = new Version(4, 5, version.Build + ushort.MaxValue, version.Revision + 1);
        }

        return version;
    }

    /// <summary>
    /// Reads only the 32-bit registry view and wraps the directory it finds in a TrimmedDirectory.
    /// </summary>
    static FrameworkInstall? CreateRegistryInstall(Version v)
    {
        var s = FindInstallPath(v, RegistryView.Registry32);
        if (s == null)
            return null;

        return new VersionedPlatformInfo(v, new TrimmedDirectory(s));
    }

    /// <summary>
    /// For versions at or above GetVersion11, the value name gets a suffix formatted from v. A
    /// missing key, a non-string value or a directory that does not exist all give null.
    /// </summary>
    static string? FindInstallPath(Version v, RegistryView view)
    {
        using var rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
        using var key = rk.OpenSubKey(StringTable2.GetString(1680952181));
        if (key is null)
            return null;

        var versionSuffix = v >= FrameworkVersions3.GetVersion11() ? string.Format(StringTable2.GetString(1680964325), v) : null;

        var s = key.GetValue(StringTable2.GetString(1680951966) + versionSuffix) as string;
        if (!Directory.Exists(s))
            return null;

        return s;
    }

    /// <summary>
    /// On x86 only the default view is read. On x64 and Arm64, the 32-bit view fills the X86 slot
    /// and the 64-bit view fills the X64 slot, so no Arm64 entry is produced here. Any other
    /// architecture throws PlatformNotSupportedException.
    /// </summary>
    static FrameworkInstall? CreateArchAwareInstall(Version v)
    {
        var dic = new AssociativeArray<Architecture?, string>(2);

        var architecture = RuntimeInformation.OSArchitecture;

        switch (architecture)
        {
            case Architecture.X86:
                {
                    var s = FindInstallPath(v, RegistryView.Default);
                    if (s != null)
                        dic[Architecture.X86] = s;
                }
                break;

            case Architecture.X64:
            case Architecture.Arm64:
                {
                    var s = FindInstallPath(v, RegistryView.Registry32);
                    if (s != null)
                        dic[Architecture.X86] = s;

                    s = FindInstallPath(v, RegistryView.Registry64);
                    if (s != null)
                        dic[Architecture.X64] = s;
                }
                break;

            default:
                throw new PlatformNotSupportedException();
        }

        if (dic.Count == 0)
            return null;

        return new VersionedPlatformInfo(v, new SupportedArchitectures(dic));
    }

    /// <summary>
    /// Tries the bare mask under the null architecture key, then suffixed masks for X86 (skipped
    /// with IgnoreRegistry32), X64, and Arm64 (only with QueryRegistry64). An entry is kept only
    /// when its directory exists, and callers return null when Nullify yields null.
    /// </summary>
    static IReadOnlyDictionary<Architecture?, string>? GetArchPaths(RegistryKey rk, string mask, ScanOptions options)
    {
        var dic = new AssociativeArray<Architecture?, string>(4);

        var s = FindFirstExistingPath(rk, [mask]);
        if (s != null)
            dic.Add(default, s);

        if ((options & ScanOptions.IgnoreRegistry32) == 0)
        {
            s = FindFirstExistingPath(rk, [mask + StringTable2.GetString(1680951945)]);
            if (s != null)
                dic.Add(Architecture.X86, s);
        }

        s = FindFirstExistingPath(rk, [mask + StringTable2.GetString(1680951998)]);
        if (s != null)
            dic.Add(Architecture.X64, s);

        if ((options & ScanOptions.QueryRegistry64) != 0)
        {
            s = FindFirstExistingPath(rk, [mask + StringTable2.GetString(1680951971)]);
            if (s != null)
                dic.Add(Architecture.Arm64, s);
        }

        return dic.Nullify();
    }

    /// <summary>
    /// Reads the values in order and returns the first one whose directory exists, or null when
    /// none does.
    /// </summary>
    static string? FindFirstExistingPath(RegistryKey rk, params IEnumerable<string> subKeys) => subKeys.Select(x => ReadRegistryString(rk, x)).FirstOrDefault(Directory.Exists);

    /// <summary>
    /// Only Raw carries over; every other option bit is dropped.
    /// </summary>
    internal static LocatorFlags ToLocatorFlags(LocatorOptions options)
    {
        LocatorFlags flags = default;
        if ((options & LocatorOptions.Raw) != 0)
            flags |= LocatorFlags.Raw;

        return flags;
    }

    /// <summary>
    /// ScanProduct receives the same seen set for every product in this call. Because SelectMany is
    /// lazy, products are scanned only as the result is enumerated.
    /// </summary>
    internal static IEnumerable<FrameworkInstall> ScanProducts(IEnumerable<IArchitectureResolver> products, Interval<Version> scanInterval)
    {
        var seenProducts = new HashSet<IArchitectureResolver>();
        return products.SelectMany(product => ScanProduct(product, scanInterval, seenProducts));
    }

    /// <summary>
    /// The X86 lookup is skipped here, so only the bare and X64 entries can appear.
    /// </summary>
    internal static FrameworkInstall? CreateRuntimePackInstall(IArchitectureResolver product, RegistryKey key)
    {
        var dic = GetArchPaths(key, StringTable2.GetString(1680952038), ScanOptions.IgnoreRegistry32);
        if (dic == null)
            return null;

        return new VersionedObject(FrameworkVersions3.GetVersion35(), new SupportedArchitectures(dic), product);
    }

    internal static FrameworkInstall? CreateStandardInstall(IArchitectureResolver product, RegistryKey key) =>
        CreateProductInstall(FrameworkVersions3.GetVersion35(), product, key, StringTable2.GetString(1680954652));

    internal static FrameworkInstall? CreateSdkInstall(IArchitectureResolver product, RegistryKey key) =>
        CreateProductInstall(FrameworkVersions3.GetVersion40(), product, key, StringTable2.GetString(1680951837));

    /// <summary>
    /// Shared by the standard, SDK, core and targeting factories. The bare, X86 and X64 paths are
    /// tried but never Arm64, and null comes back when none of them exists.
    /// </summary>
    internal static FrameworkInstall? CreateProductInstall(Version version, IArchitectureResolver product, RegistryKey key, string mask)
    {
        var dic = GetArchPaths(key, mask, ScanOptions.None);
        if (dic == null)
            return null;

        return new VersionedObject(version, new SupportedArchitectures(dic), product);
    }

    internal static FrameworkInstall? CreateDesktopInstall(IArchitectureResolver product, RegistryKey key)
    {
        var dic = GetArchPaths(key, StringTable2.GetString(1680952038), ScanOptions.IgnoreRegistry32);
        if (dic == null)
            return null;

        return new VersionedObject(FrameworkVersions3.GetVersion35(), new SupportedArchitectures(dic), product);
    }

    internal static FrameworkInstall? CreateCoreInstall(IArchitectureResolver product, RegistryKey key) =>
        CreateProductInstall(FrameworkVersions3.GetVersion45(), product, key, StringTable2.GetString(1680951837));

    internal static FrameworkInstall? CreateTargetingInstall(IArchitectureResolver product, RegistryKey key) =>
        CreateProductInstall(FrameworkVersions3.GetVersion451(), product, key, StringTable2.GetString(1680951837));

    /// <summary>
    /// Opens a per-version key in the 32-bit view and requires a parsable version string inside it,
    /// otherwise returning null. The Arm64 path is also looked up when the normalized version is at
    /// least GetVersion481. PlatformInfo receives the raw product version, not the normalized one.
    /// </summary>
    internal static FrameworkInstall? CreateVersionInstall(Version v)
    {
        using var rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        using var key = rk.OpenSubKey(string.Format(StringTable2.GetString(1680951859), v));
        if (key is null)
            return null;

        if (!Version.TryParse(key.GetValue(StringTable2.GetString(1680954812)) as string, out var productVersion))
            return null;

        var normalizedVersion = FrameworkVersions3.NormalizeVersion(productVersion);

        var options = ScanOptions.None;
        if (normalizedVersion >= FrameworkVersions3.GetVersion481())
            options |= ScanOptions.QueryRegistry64;

        var dic = GetArchPaths(key, StringTable2.GetString(1680951837), options);
        if (dic == null)
            return null;

        return new PlatformInfo(productVersion, v, dic);
    }

    /// <summary>
    /// IgnoreRegistry32 drops the X86 lookup in GetArchPaths, and QueryRegistry64 adds the Arm64
    /// lookup.
    /// </summary>
    [Flags]
    enum ScanOptions
    {
        None = 0,
        IgnoreRegistry32 = 1,
        QueryRegistry64 = 2
    }
}
