/*
 * Discovers installations as lazily produced InstallationInfo records by probing an environment
 * variable, fixed registry keys under chosen hives and views, and version-named folders under
 * Program Files (x86). Most probes take a version interval and skip each catalog version it does
 * not contain. Registry finds are copied with yuq and then tagged with hive, view and key path
 * through may and mbb, while found folders become new Sdk records. Several probes chain child
 * records onto a parent through may. Registry keys opened in using blocks stay open until the
 * caller finishes or disposes the iteration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Talrono.FX.Math.Intervals;
using Microsoft.Win32;

#nullable enable

static partial class DotNetLocator
{
    private static partial class Discovery
    {
        public static partial class Probes
        {
            /// <summary>
            /// Yields at most one record, and only when mbx accepts the environment value; an unset
            /// variable reaches mbx as null.
            /// </summary>
            static IEnumerable<InstallationInfo> EnumerateEnvironmentSdk()
            {
                var value = Environment.GetEnvironmentVariable(StringTable2.pzc(1680956224));
                if (mbx(value, out var result))
                    yield return result;
            }

            /// <summary>
            /// Each subkey of the installations key is one install; it is skipped when it cannot be
            /// opened, when its directory value is missing or names no existing folder, or when no
            /// version can be found for it.
            /// </summary>
            static IEnumerable<InstallationInfo> EnumerateRegistryInstallations(
                RegistryHive hive,
                RegistryView view)
            {
                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (var installsKey = baseKey.OpenSubKey(StringTable2.pzc(1680955647)))
                {
                    if (installsKey is null)
                        yield break;

                    foreach (var name in installsKey.GetSubKeyNames())
                    {
                        using (var installKey = installsKey.OpenSubKey(name))
                        {
                            if (installKey is null)
                                continue;

                            var installDir = installKey.GetValue(StringTable2.pzc(1680955403)) as string;
                            if (!Directory.Exists(installDir))
                                continue;

                            PlatformVersion version;
                            // Version fallbacks run in order: the value parsed by qkr, then the
                            // subkey name read as a GUID and looked up in guidVersions, then mbx
                            // guessing from the directory. A missing value becomes an empty span
                            // through AsSpan instead of throwing.
                            if (!PlatformVersion.qkr((installKey.GetValue(StringTable2.pzc(1680946679)) as string).AsSpan(), out version))
                            {
                                if (Guid.TryParse(name, out var installGuid) && guidVersions.TryGetValue(installGuid, out var versionByGuid))
                                {
                                    version = versionByGuid;
                                }
                                else
                                {
                                    var guessedVersion = mbx(installDir);
                                    if (guessedVersion is null)
                                        continue;
                                    version = guessedVersion;
                                }
                            }

                            // The record carries the normalized version, while the raw version
                            // found above is passed as its last argument.
                            PlatformVersion normalizedVersion = VersionCatalog.NormalizeVersion(version);

                            var displayName = installKey.GetValue(StringTable2.pzc(1680955449)) as string;

                            var info = new InstallationInfo(
                                InstallationKind.Sdk,
                                normalizedVersion,
                                installDir,
                                displayName,
                                version);

                            info.may(hive);
                            info.may(view);

                            var keyName = installKey.Name;
                            // The stored key path is relative to the hive: a base name
                            // HKEY_LOCAL_MACHINE has 18 characters, so the prefix length is 19,
                            // which also drops the backslash and turns HKEY_LOCAL_MACHINE\A\B into
                            // A\B.
                            int prefixLength = baseKey.Name.Length + 1;
                            info.mbb(keyName.Substring(prefixLength, keyName.Length - prefixLength));

                            yield return info;
                        }
                    }
                }
            }

            /// <summary>
            /// Probes 7.1 and 7.0 only when the range contains each one; a lookup that returns null
            /// is skipped without stopping the others.
            /// </summary>
            static IEnumerable<InstallationInfo> EnumerateRegistryHive(Interval<Version> range)
            {
                if (range.Contains(VersionCatalog.GetVersion71()))
                {
                    var info = mbx(
                        RegistryHive.LocalMachine,
                        RegistryView.Registry32,
                        VersionCatalog.GetVersion71(),
                        Architecture.X86);

                    if (info != null)
                        yield return info;

#pragma warning disable CA1416
                    // The 64-bit view is probed for 7.1 only on an X64 operating system; 7.0 never
                    // gets this lookup.
                    if (RuntimeInformation.OSArchitecture == Architecture.X64)
                    {
                        info = mbx(
                            RegistryHive.LocalMachine,
                            RegistryView.Registry64,
                            VersionCatalog.GetVersion71(),
                            Architecture.X64);

                        if (info != null)
                            yield return info;
                    }
#pragma warning restore CA1416

                    info = mbx(
                        RegistryHive.LocalMachine,
                        RegistryView.Registry32,
                        new PlatformVersion(VersionCatalog.GetVersion71(), aao.A),
                        Architecture.X86);

                    if (info != null)
                        yield return info;
                }

                if (range.Contains(VersionCatalog.GetVersion70()))
                {
                    var info = mbx(
                        RegistryHive.LocalMachine,
                        RegistryView.Registry32,
                        VersionCatalog.GetVersion70(),
                        Architecture.X86);

                    if (info != null)
                        yield return info;

                    info = mbx(
                        RegistryHive.LocalMachine,
                        RegistryView.Registry32,
                        new PlatformVersion(VersionCatalog.GetVersion70(), aao.A),
                        Architecture.X86);

                    if (info != null)
                        yield return info;
                }
            }

            /// <summary>
            /// Checks two fixed subkeys in the given hive and view, yielding the primary record
            /// before the secondary; the secondary key is opened even when the primary is absent or
            /// rejected.
            /// </summary>
            static IEnumerable<InstallationInfo> EnumerateRegistryRoot(
                RegistryHive hive,
                RegistryView view)
            {
                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (var primaryKey = baseKey.OpenSubKey(StringTable2.pzc(1680955437)))
                {
                    if (primaryKey is not null &&
                        mbx(primaryKey.GetValue(StringTable2.pzc(1680955403)) as string, out var found))
                    {
                        // Tags are set on the copy from yuq, not on the record mbx produced, and
                        // mbb stores a fixed label instead of the real key path.
                        var info = found.yuq();
                        info.may(hive);
                        info.may(view);
                        info.mbb(StringTable2.pzc(1680955516));

                        yield return info;
                    }

                    // Same subkey, value and label that EnumerateEnvironmentOrRegistry reads under
                    // the current user.
                    using (var secondaryKey = baseKey.OpenSubKey(StringTable2.pzc(1680956295)))
                    {
                        if (secondaryKey is not null &&
                            mbx(secondaryKey.GetValue(StringTable2.pzc(1680955403)) as string, out var found2))
                        {
                            var info2 = found2.yuq();
                            info2.may(hive);
                            info2.may(view);
                            info2.mbb(StringTable2.pzc(1680956329));

                            yield return info2;
                        }
                    }
                }
            }

            /// <summary>
            /// Yields up to four records: 6.1, 6.0, the aao.A variant of 6.0, and a folder record
            /// built from that variant.
            /// </summary>
            static IEnumerable<InstallationInfo> EnumerateProgramFilesSdks(
                Interval<Version> range,
                RegistryHive hive)
            {
                if (range.Contains(VersionCatalog.GetVersion61()))
                {
                    var info = mbx(hive, RegistryView.Registry32, VersionCatalog.GetVersion61(), Architecture.X86);
                    if (info != null)
                        yield return info;
                }

                // Without 6.0 in range nothing further is probed, even if 6.1 was already yielded.
                if (!range.Contains(VersionCatalog.GetVersion60()))
                    yield break;

                var sdkInfo = mbx(hive, RegistryView.Registry32, VersionCatalog.GetVersion60(), Architecture.X86);
                if (sdkInfo != null)
                    yield return sdkInfo;

                var sdkVersion = new PlatformVersion(VersionCatalog.GetVersion60(), aao.A);
                // A missing plain 6.0 record does not stop this variant lookup, but a missing
                // variant ends the sequence, so the folder probe below needs the variant's
                // registry entry.
                sdkInfo = mbx(hive, RegistryView.Registry32, sdkVersion, Architecture.X86);
                if (sdkInfo == null)
                    yield break;

                yield return sdkInfo;

                // The folder check runs only for the local machine hive on a 64-bit operating
                // system.
                if (hive != RegistryHive.LocalMachine || !Environment.Is64BitOperatingSystem)
                    yield break;

                // The folder name comes from a format string filled with the aao.A variant
                // version, not the plain 6.0.
                var sdkDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                    StringTable2.pzc(1680956407),
                    StringTable2.pzc(1680938574),
                    string.Format(StringTable2.pzc(1680964325), sdkVersion));

                if (!Directory.Exists(sdkDir))
                    yield break;

                // Reuses the variant record's wov, maz() and yup() values but points at the folder
                // that was found.
                yield return new InstallationInfo(
                    InstallationKind.Sdk,
                    sdkInfo.wov,
                    sdkDir,
                    sdkInfo.maz(),
                    sdkInfo.yup());
            }

            /// <summary>
            /// The registry record comes before the environment record; either, both or neither may
            /// be yielded.
            /// </summary>
            static IEnumerable<InstallationInfo> EnumerateEnvironmentOrRegistry()
            {
                var hive = RegistryHive.CurrentUser;
                var view = RegistryView.Default;

                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (var key = baseKey.OpenSubKey(StringTable2.pzc(1680956295)))
                {
                    if (key is not null &&
                        mbx(key.GetValue(StringTable2.pzc(1680955403)) as string, out var found))
                    {
                        var info = found.yuq();
                        info.may(hive);
                        info.may(view);
                        info.mbb(StringTable2.pzc(1680956329));

                        yield return info;
                    }

                    // This is the variable EnumerateEnvironmentSdk reads, and it is checked even
                    // when the registry key is absent.
                    if (mbx(Environment.GetEnvironmentVariable(StringTable2.pzc(1680956224)), out var environmentInfo))
                        yield return environmentInfo;
                }
            }

            /// <summary>
            /// Yields at most one record for a single version: a Kit record when a base record is
            /// found, otherwise, with AllowFractional set, a record flagged Fractional.
            /// </summary>
            static IEnumerable<InstallationInfo> EnumerateSdkFolder(
                Interval<Version> versionRange,
                LocatorFlags options,
                Version version)
            {
                if (!versionRange.Contains(version))
                    yield break;

                // The 32-bit registry lookup wins; mbx(version) is consulted only when it returns
                // null.
                var info =
                    mbx(RegistryHive.LocalMachine, RegistryView.Registry32, version, Architecture.X86) ??
                    mbx(version);

                if (info != null)
                {
                    // child starts as the aao.A variant record and may be null.
                    var child = mbx(
                        RegistryHive.LocalMachine,
                        RegistryView.Registry32,
                        new PlatformVersion(version, aao.A),
                        Architecture.X86);

                    var sdkDir = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                        StringTable2.pzc(1680956407),
                        StringTable2.pzc(1680938574),
                        string.Format(StringTable2.pzc(1680964325), version));

                    // When the folder for the plain version exists, a new Sdk record takes the
                    // current child through may and becomes the child itself, giving Kit, then
                    // folder record, then variant record when all three exist.
                    if (Directory.Exists(sdkDir))
                    {
                        var sdkInfo = new InstallationInfo(InstallationKind.Sdk, version, sdkDir, info.maz(), info.yup());
                        sdkInfo.may(child);
                        child = sdkInfo;
                    }

                    var kit = info.yuq();
                    kit.may(InstallationKind.Kit);
                    kit.may(child);

                    // Returning after the Kit copy means the fractional path below runs only when
                    // no base record was found.
                    yield return kit;
                    yield break;
                }

                if ((options & LocatorFlags.AllowFractional) == 0)
                    yield break;

                // 8.0 is resolved by yuz with the caller's options; other versions fall back to
                // the aao.A variant in the 32-bit view.
                if (version == VersionCatalog.GetVersion80())
                    info = yuz(options);
                else
                    info = mbx(
                        RegistryHive.LocalMachine,
                        RegistryView.Registry32,
                        new PlatformVersion(version, aao.A),
                        Architecture.X86);

                if (info == null)
                    yield break;

                var fractional = info.yuq();
                // Fractional is OR-ed into the copy's existing yul() flags, keeping any already
                // set.
                fractional.may(info.yul() | FractionMode.Fractional);

                yield return fractional;
            }

            /// <summary>
            /// Lazily yields versions parsed from names of subfolders of path that match a pattern
            /// formatted with version; a missing path yields nothing and names Version.TryParse
            /// rejects are skipped.
            /// </summary>
            static IEnumerable<Version> EnumerateVersionDirectories(string path, Version version)
            {
                if (Directory.Exists(path))
                {
                    var directories = Directory.EnumerateDirectories(
                        path,
                        string.Format(StringTable2.pzc(1680955595), version));

                    foreach (var directory in directories)
                        if (Version.TryParse(Path.GetFileName(directory), out var directoryVersion))
                            yield return directoryVersion;
                }
            }

            /// <summary>
            /// The &amp;&amp; short-circuits, so yva is not called unless range overlaps the
            /// interval built for 10.0, and the property pattern drops a null result.
            /// </summary>
            static IEnumerable<InstallationInfo> EnumerateVersionRange(Interval<Version> range)
            {
                if (
                    range.Overlaps(VersionCatalog.CreateVersionRange(VersionCatalog.GetVersion100())) &&
                    yva(range) is { } info)
                    yield return info;
            }

            /// <summary>
            /// Builds a 10.0 parent, wraps it as a Kit with chained folder records, then yields one
            /// Kit record per in-range version found in the registry and per in-range version
            /// folder under the parent's wow directory. The parent itself is never yielded and
            /// range filters only these per-version records.
            /// </summary>
            static IEnumerable<InstallationInfo> EnumerateCombinedSdks(Interval<Version> range)
            {
                var version = VersionCatalog.GetVersion100();

                // With neither a registry record nor an mbx(version) result, nothing is yielded.
                var parent = mbx(RegistryHive.LocalMachine, RegistryView.Registry32, version, Architecture.X86);
                if (parent is null)
                    parent = mbx(version);

                if (parent == null)
                    yield break;

                InstallationInfo? child = null;

                var sdkVersion = new PlatformVersion(version, aao.A);

                // First folder candidate: the aao.A variant formatted into the same pattern the
                // other probes use.
                var sdkDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                    StringTable2.pzc(1680956407),
                    StringTable2.pzc(1680938574),
                    string.Format(StringTable2.pzc(1680964325), sdkVersion));

                if (Directory.Exists(sdkDir))
                {
                    var versionInfo = new InstallationInfo(
                        InstallationKind.Sdk,
                        sdkVersion,
                        sdkDir,
                        parent.maz(),
                        null);

                    versionInfo.may(child);
                    child = versionInfo;
                }

                // The second candidate uses the plain 10.0, formatted through aabe() with the
                // invariant culture so the folder name does not vary with the current culture.
                sdkVersion = version;

                sdkDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                    StringTable2.pzc(1680956407),
                    StringTable2.pzc(1680956386),
                    string.Format(CultureInfo.InvariantCulture, StringTable2.pzc(1680964771), sdkVersion.aabe()));

                if (Directory.Exists(sdkDir))
                {
                    var versionInfo = new InstallationInfo(
                        InstallationKind.Sdk,
                        sdkVersion,
                        sdkDir,
                        parent.maz(),
                        null);

                    // When both folders exist this record takes the first as its child, so the
                    // chain runs second folder, then first.
                    versionInfo.may(child);
                    child = versionInfo;
                }

                {
                    // parent is replaced by a Kit copy whose maz is set to the original record's
                    // wov and which carries the folder chain; every record below attaches this
                    // copy.
                    var info = parent.yuq();
                    info.may(InstallationKind.Kit);
                    info.maz(parent.wov);
                    info.may(child);

                    parent = info;
                }

                using (var hklmKey = RegistryKey.OpenBaseKey(
                    RegistryHive.LocalMachine, RegistryView.Registry32))
                using (var kitsKey = hklmKey.OpenSubKey(StringTable2.pzc(1680956191)))
                {
                    if (kitsKey is not null)
                    {
                        foreach (var versionString in kitsKey.GetSubKeyNames())
                        {
                            // Subkey names that are not versions or fall outside range are
                            // skipped.
                            if (!Version.TryParse(versionString, out var kitVersion) || !range.Contains(kitVersion))
                                continue;

                            using (var versionKey = kitsKey.OpenSubKey(versionString))
                            {
                                if (versionKey is not null)
                                {
                                    // Each registry record shares the parent's wow directory and
                                    // uses the subkey's version for both version arguments.
                                    var info = new InstallationInfo(
                                        InstallationKind.Kit,
                                        kitVersion,
                                        parent.wow,
                                        null,
                                        kitVersion);

                                    info.may(RegistryHive.LocalMachine);
                                    // The view comes from the opened subkey rather than being
                                    // fixed here.
                                    info.may(versionKey.View);

                                    var keyName = versionKey.Name;
                                    int prefixLength = hklmKey.Name.Length + 1;
                                    info.mbb(keyName.Substring(prefixLength, keyName.Length - prefixLength));

                                    info.may(parent);

                                    yield return info;
                                }
                            }
                        }
                    }

                    var kitDirs = new string[]
                    {
                        Path.Combine(parent.wow, StringTable2.pzc(1680956201)),
                        Path.Combine(parent.wow, StringTable2.pzc(1680956255))
                    };

                    // Both candidate subfolders are scanned with the 10.0 pattern, and Distinct
                    // collapses a version found in both before it is intersected with range.
                    var kitVersions = kitDirs
                        .SelectMany(path => EnumerateVersionDirectories(path, version))
                        .Distinct();

                    foreach (var kitVersion in kitVersions.Intersect(range))
                    {
                        // Unlike the registry records above, these folder records get no hive,
                        // view or key path.
                        var info = new InstallationInfo(
                            InstallationKind.Kit,
                            kitVersion,
                            parent.wow,
                            null,
                            kitVersion);

                        info.may(parent);

                        yield return info;
                    }
                }
            }
        }
    }
}
