/*
 * Builds InstallKey records for SDK and kit installs from several sources: an environment
 * variable, registry subkeys under a chosen hive and view, fixed versions probed through the awfv
 * overloads, and folders under the 32-bit Program Files directory. Every method is a lazy
 * iterator, so registry keys opened with using declarations stay open until enumeration finishes
 * or the enumerator is disposed. Results are either constructed or obtained through bkvk, and then
 * hive, view, index path and linked keys are set through the awew and awez overloads.
 * EnumerateSdkInstalls first resolves a tool key and chains directory-based SDK keys onto it. It
 * then derives kit keys from registry subkey names and from version folders probed under that key.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Talrono.FX.Math.Intervals;
using Microsoft.Win32;

static partial class RuntimeInstallCatalog
{
    static partial class Detection
    {
        public static partial class FrameworkGuidMap
        {
            /// <summary>
            /// Retrieves the install that is referenced by an environment variable.
            /// </summary>
            /// <returns>A sequence of install keys.</returns>
            public static IEnumerable<InstallKey> EnumerateEnvironmentSdks()
            {
                // The variable may be unset, and the bool-returning awfv overload decides whether
                // its value becomes an install, so at most one key is yielded.
                if (awfv(Environment.GetEnvironmentVariable(StringTable4.airm(-661658625)), out var info))
                    yield return info;
            }

            /// <summary>
            /// Retrieves SDK installs that are registered under the given registry hive and view.
            /// </summary>
            /// <param name="hive">The registry hive.</param>
            /// <param name="view">The registry view.</param>
            /// <returns>A sequence of SDK install keys.</returns>
            public static IEnumerable<InstallKey> EnumerateRegistrySdks(RegistryHive hive, RegistryView view)
            {
                // Because this is an iterator, both keys are disposed only when enumeration
                // completes or the enumerator is disposed; a caller that stops early must dispose
                // it to release the handles.
                using var baseKey = RegistryKey.OpenBaseKey(hive, view);
                using var sdkKey = baseKey.OpenSubKey(StringTable4.airm(-661659122));
                // A missing subkey gives an empty sequence instead of an exception.
                if (sdkKey is null)
                    yield break;

                foreach (var versionKeyName in sdkKey.GetSubKeyNames())
                {
                    // OpenSubKey returns null when the subkey no longer exists, for example if it
                    // was deleted after GetSubKeyNames listed it; such entries are skipped.
                    using var packageKey = sdkKey.OpenSubKey(versionKeyName);
                    if (packageKey is null)
                    {
                        continue;
                    }

                    var root = packageKey.GetValue(StringTable4.airm(-661659086)) as string;
                    // Directory.Exists returns false for a null path, so entries whose value is
                    // missing or not a string are skipped along with roots that do not exist.
                    if (!Directory.Exists(root))
                        continue;

                    PlatformVersion version;

                    // The version is resolved in three steps: the registry value parsed as a
                    // PlatformVersion, then the subkey name parsed as a Guid and looked up in
                    // GuidVersions, then awfv applied to the root folder. An entry is skipped only
                    // when all three fail.
                    if (!PlatformVersion.TryParse((packageKey.GetValue(StringTable4.airm(-662403769)) as string).AsSpan(), out version))
                    {
                        if (Guid.TryParse(versionKeyName, out var sdkGuid) && GuidVersions.TryGetValue(sdkGuid, out var knownVersion))
                        {
                            version = (PlatformVersion)knownVersion;
                        }
                        else
                        {
                            // root cannot be null here because Directory.Exists already succeeded,
                            // which is why the null-forgiving operator is used.
                            var rootVersion = awfv(root!);
                            if (rootVersion is null)
                                continue;
                            version = (PlatformVersion)rootVersion;
                        }
                    }

                    // The value returned by VersionHelpers.baiv goes into the key's second
                    // constructor argument, and the unconverted version goes into the last one, so
                    // the key carries both forms.
                    var normalizedVersion = (PlatformVersion)VersionHelpers.baiv((Version)version);
                    var toolPath = (packageKey.GetValue(StringTable4.airm(-661658944)) as string);

                    var i = new InstallKey(InstallKind.Sdk, normalizedVersion, root!, toolPath, version);
                    i.awew(hive);
                    i.awew(view);
                    var indexName = packageKey.Name;
                    // The index path is the package key's full name with the base key's name and
                    // the following backslash removed. For example, a base name of
                    // HKEY_LOCAL_MACHINE has 18 characters and gives an offset of 19, so
                    // HKEY_LOCAL_MACHINE\A\B becomes A\B.
                    var indexPathOffset = baseKey.Name.Length + 1;
                    i.awez(indexName.Substring(indexPathOffset, indexName.Length - indexPathOffset));
                    yield return i;
                }
            }

            /// <summary>
            /// Retrieves SDK installs for the x86 and x64 architectures.
            /// </summary>
            /// <param name="versions">The versions to look for.</param>
            /// <returns>A sequence of SDK install keys.</returns>
            public static IEnumerable<InstallKey> EnumerateArchitectureSdks(Interval<Version> versions)
            {
                // Each group of probes runs only when the interval contains that VersionHelpers
                // version. Within a group, keys come out in a fixed order (release x86, release
                // x64, then preview x86), and any probe that returns null is skipped.
                if (versions.Contains(VersionHelpers.bajf()))
                {
                    var info = awfv(RegistryHive.LocalMachine, RegistryView.Registry32, (PlatformVersion)VersionHelpers.bajf(), Architecture.X86);
                    if (info is not null)
                        yield return info;

                    // The test uses the operating system's architecture, not the process's, so a
                    // 32-bit process on x64 Windows still probes the 64-bit view; hosts of any
                    // other architecture skip this probe.
                    if (RuntimeInformation.OSArchitecture == Architecture.X64)
                    {
                        info = awfv(RegistryHive.LocalMachine, RegistryView.Registry64, (PlatformVersion)VersionHelpers.bajf(), Architecture.X64);
                        if (info is not null)
                            yield return info;
                    }

                    info = awfv(RegistryHive.LocalMachine, RegistryView.Registry32, new PlatformVersion(VersionHelpers.bajf(), ReleaseChannel.Preview), Architecture.X86);
                    if (info is not null)
                        yield return info;
                }

                // The second version is probed only in the 32-bit view, release before preview.
                if (versions.Contains(VersionHelpers.baje()))
                {
                    var info = awfv(RegistryHive.LocalMachine, RegistryView.Registry32, (PlatformVersion)VersionHelpers.baje(), Architecture.X86);
                    if (info is not null)
                        yield return info;

                    info = awfv(RegistryHive.LocalMachine, RegistryView.Registry32, new PlatformVersion(VersionHelpers.baje(), ReleaseChannel.Preview), Architecture.X86);
                    if (info is not null)
                        yield return info;
                }
            }

            /// <summary>
            /// Retrieves installs that are registered under the given registry hive and view.
            /// </summary>
            /// <param name="hive">The registry hive.</param>
            /// <param name="view">The registry view.</param>
            /// <returns>A sequence of install keys.</returns>
            public static IEnumerable<InstallKey> EnumerateBaseKeySdks(RegistryHive hive, RegistryView view)
            {
                // The two lookups below are independent, so the sequence may hold zero, one or two
                // keys.
                using var baseKey = RegistryKey.OpenBaseKey(hive, view);

                using var sdkKey = baseKey.OpenSubKey(StringTable4.airm(-661658916));
                if (sdkKey is not null && awfv(sdkKey.GetValue(StringTable4.airm(-661659086)) as string, out var info))
                {
                    // The key that awfv produced is replaced by the result of bkvk before hive,
                    // view and index path are set on it.
                    info = info.bkvk();
                    info.awew(hive);
                    info.awew(view);
                    // Here the index path is a fixed table string, not one cut from the registry
                    // key name as in EnumerateRegistrySdks.
                    info.awez(StringTable4.airm(-661659005));
                    yield return info;
                }

                using var vsKey = baseKey.OpenSubKey(StringTable4.airm(-661658970));
                if (vsKey is not null && awfv(vsKey.GetValue(StringTable4.airm(-661659086)) as string, out var vsInfo))
                {
                    vsInfo = vsInfo.bkvk();
                    vsInfo.awew(hive);
                    vsInfo.awew(view);
                    vsInfo.awez(StringTable4.airm(-661658800));
                    yield return vsInfo;
                }
            }

            internal sealed partial class ProgramFilesLocator
            {
                /// <summary>
                /// Retrieves installs that can be accessed with a provided registry hive.
                /// </summary>
                /// <param name="hive">The registry hive.</param>
                /// <returns>A sequence of install keys.</returns>
                internal IEnumerable<InstallKey> Enumerate(RegistryHive hive)
                {
                    // The instance field awhs gates each probe by version containment.
                    if (awhs.Contains(VersionHelpers.bajd()))
                    {
                        var info = awfv(hive, RegistryView.Registry32, (PlatformVersion)VersionHelpers.bajd(), Architecture.X86);
                        if (info is not null)
                            yield return info;
                    }

                    // If the second version is not in awhs, the method stops, because the preview
                    // probe and the Program Files check below both depend on it.
                    if (!awhs.Contains(VersionHelpers.bajc()))
                        yield break;

                    var sdkInfo = awfv(hive, RegistryView.Registry32, (PlatformVersion)VersionHelpers.bajc(), Architecture.X86);
                    if (sdkInfo is not null)
                        yield return sdkInfo;

                    var version = new PlatformVersion(VersionHelpers.bajc(), ReleaseChannel.Preview);
                    sdkInfo = awfv(hive, RegistryView.Registry32, version, Architecture.X86);
                    // When the preview probe fails, the sequence ends, so the folder-based key
                    // below is produced only when a preview install was found.
                    if (sdkInfo is null)
                        yield break;

                    yield return sdkInfo;

                    // This runs only for LocalMachine on a 64-bit operating system, where the
                    // ProgramFilesX86 special folder resolves to the separate 32-bit Program Files
                    // directory.
                    if (hive == RegistryHive.LocalMachine && Environment.Is64BitOperatingSystem)
                    {
                        string fxPath = Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                            StringTable4.airm(-661658762),
                            StringTable4.airm(-661980992),
                            string.Format(StringTable4.airm(-661675605), version));
                        // The new key gets the folder as its path and takes bdza, awex() and
                        // bkvj() from the preview key for its other constructor arguments.
                        if (Directory.Exists(fxPath))
                            yield return new InstallKey(InstallKind.Sdk, sdkInfo.bdza, fxPath, sdkInfo.awex(), sdkInfo.bkvj());
                    }
                }
            }

            internal sealed partial class KitLocator
            {
                /// <summary>
                /// Retrieves the kit install of the given version.
                /// </summary>
                /// <param name="version">The version to look for.</param>
                /// <returns>A sequence of install keys.</returns>
                internal IEnumerable<InstallKey> Enumerate(Version version)
                {
                    // A version outside awic gives an empty sequence.
                    if (!awic.Contains(version))
                        yield break;

                    // The registry probe runs first; if it returns null, the single-argument awfv
                    // overload is tried on the version.
                    var info = awfv(RegistryHive.LocalMachine, RegistryView.Registry32, (PlatformVersion)version, Architecture.X86) ?? awfv(version);
                    if (info is not null)
                    {
                        // kitInfo may be null, and it is linked unchanged when the folder below is
                        // missing.
                        var kitInfo = awfv(RegistryHive.LocalMachine, RegistryView.Registry32, new PlatformVersion(version, ReleaseChannel.Preview), Architecture.X86);

                        var fxPath = Path.Combine(
                            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                            StringTable4.airm(-661658762),
                            StringTable4.airm(-661980992),
                            string.Format(StringTable4.airm(-661675605), version));
                        // When the folder exists, a new SDK key takes the preview result as its
                        // link and then replaces kitInfo. The returned key therefore points to the
                        // folder key, which in turn points to the preview key.
                        if (Directory.Exists(fxPath))
                        {
                            var sdkInfo = new InstallKey(InstallKind.Sdk, (PlatformVersion)version, fxPath, info.awex(), info.bkvj());
                            sdkInfo.awew(kitInfo);
                            kitInfo = sdkInfo;
                        }

                        // The returned key is the bkvk result relabelled as Kit, not the key the
                        // probe returned.
                        info = info.bkvk();
                        info.awew(InstallKind.Kit);
                        info.awew(kitInfo);
                        yield return info;
                    }
                    else if ((awid & ScanFlags.Fractional) != 0)
                    {
                        // This branch is reached only when no install was found and awid has the
                        // Fractional flag. The VersionHelpers.bajg() version goes through bkvt,
                        // and any other version goes through the preview registry probe.
                        if (version == VersionHelpers.bajg())
                            info = bkvt(awid);
                        else
                            info = awfv(RegistryHive.LocalMachine, RegistryView.Registry32, new PlatformVersion(version, ReleaseChannel.Preview), Architecture.X86);

                        if (info is not null)
                        {
                            var fractionalInfo = info.bkvk();
                            // The flags reported by bkvf on the original key, plus Fractional, are
                            // set on the bkvk result that gets yielded.
                            fractionalInfo.awew(info.bkvf() | NumberFlags.Fractional);
                            yield return fractionalInfo;
                        }
                    }
                }
            }

            /// <summary>
            /// Retrieves installs that are registered for the current user or referenced by an environment variable.
            /// </summary>
            /// <returns>A sequence of install keys.</returns>
            public static IEnumerable<InstallKey> EnumerateUserSdks()
            {
                // This mirrors the second lookup of EnumerateBaseKeySdks, but in CurrentUser with
                // the default view, and is followed by the environment check of
                // EnumerateEnvironmentSdks, so at most two keys are yielded.
                using var key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);
                using var subKey = key.OpenSubKey(StringTable4.airm(-661658970));
                if (subKey is not null && awfv(subKey.GetValue(StringTable4.airm(-661659086)) as string, out var info))
                {
                    info = info.bkvk();
                    info.awew(RegistryHive.CurrentUser);
                    info.awew(RegistryView.Default);
                    info.awez(StringTable4.airm(-661658800));
                    yield return info;
                }

                if (awfv(Environment.GetEnvironmentVariable(StringTable4.airm(-661658625)), out var environmentInfo))
                    yield return environmentInfo;
            }

            /// <summary>
            /// Retrieves the versions given by the names of the matching subdirectories.
            /// </summary>
            /// <param name="path">The directory to search.</param>
            /// <param name="pattern">The value inserted into the search pattern.</param>
            /// <returns>A sequence of versions.</returns>
            public static IEnumerable<Version> EnumerateVersionDirectories(string path, string pattern)
            {
                // A missing folder gives an empty sequence instead of a
                // DirectoryNotFoundException.
                if (!Directory.Exists(path))
                    yield break;

                // The pattern argument is inserted into a table format string to build the search
                // pattern, and only immediate subfolders are searched, which is the default for
                // this overload.
                foreach (var i in Directory.EnumerateDirectories(path, string.Format(StringTable4.airm(-661659022), pattern)))
                {
                    Version version;
                    // Folder names that are not versions are skipped. Version.TryParse needs two
                    // to four numeric parts, so 10.0 parses but 10 and v10.0 do not.
                    if (!Version.TryParse(Path.GetFileName(i), out version))
                        continue;

                    yield return version;
                }
            }

            /// <summary>
            /// Retrieves the install for the given versions when they overlap the supported range.
            /// </summary>
            /// <param name="versions">The versions to look for.</param>
            /// <returns>A sequence of install keys.</returns>
            public static IEnumerable<InstallKey> EnumerateIntervalSdks(Interval<Version> versions)
            {
                // Only overlap is required, so an interval that is partly outside the range still
                // passes unchanged to bkvu.
                if (versions.Overlaps(VersionHelpers.blmm(VersionHelpers.baji())))
                {
                    var info = bkvu(versions);
                    if (info is not null)
                        yield return info;
                }
            }

            /// <summary>
            /// Retrieves the kit installs for the given versions.
            /// </summary>
            /// <param name="availableVersions">The versions to look for.</param>
            /// <returns>A sequence of install keys.</returns>
            public static IEnumerable<InstallKey> EnumerateSdkInstalls(Interval<Version> availableVersions)
            {
                var versionInfo = new VersionInfo();
                versionInfo.InstallVersion = VersionHelpers.baji();

                // The registry probe runs first and awfv on the version is the fallback; if both
                // return null, nothing is yielded.
                var toolInfo = awfv(RegistryHive.LocalMachine, RegistryView.Registry32, (PlatformVersion)versionInfo.InstallVersion, Architecture.X86);
                if (toolInfo is null)
                {
                    toolInfo = awfv(versionInfo.InstallVersion);
                }

                if (toolInfo is null)
                    yield break;

                // referenceInfo starts as null and becomes the head of a chain: each folder found
                // below is linked to the current head and then becomes the new head.
                InstallKey? referenceInfo = null;

                var version = new PlatformVersion(versionInfo.InstallVersion, ReleaseChannel.Preview);
                // The first folder name uses the preview version and the second uses the release
                // version's major number. If both exist, the chain is second folder, then first
                // folder, then null.
                var fxPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                    StringTable4.airm(-661658762),
                    StringTable4.airm(-661980992),
                    string.Format(StringTable4.airm(-661675605), version));
                if (Directory.Exists(fxPath))
                {
                    var sdkInfo = new InstallKey(InstallKind.Sdk, version, fxPath, toolInfo.awex(), null);
                    sdkInfo.awew(referenceInfo);
                    referenceInfo = sdkInfo;
                }

                version = (PlatformVersion)versionInfo.InstallVersion;
                // FormattableString.Invariant formats the major number with the invariant culture,
                // so the folder name does not depend on the current culture.
                fxPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                    StringTable4.airm(-661658762),
                    StringTable4.airm(-661658855),
                    FormattableString.Invariant(FormattableStringFactory.Create(StringTable4.airm(-662101449), version.Major())));
                if (Directory.Exists(fxPath))
                {
                    var sdkInfo = new InstallKey(InstallKind.Sdk, version, fxPath, toolInfo.awex(), null);
                    sdkInfo.awew(referenceInfo);
                    referenceInfo = sdkInfo;
                }

                // The kit key is built from bkvk on toolInfo, gets the Kit kind, receives
                // toolInfo.bdza through awex and takes the folder chain as its link. It then
                // replaces toolInfo, so every key yielded below links to it and uses its bdzb as
                // the path.
                var kitInfo = toolInfo.bkvk();
                kitInfo.awew(InstallKind.Kit);
                kitInfo.awex(toolInfo.bdza);
                kitInfo.awew(referenceInfo);
                toolInfo = kitInfo;

                using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                using var settingsKey = baseKey.OpenSubKey(StringTable4.airm(-661658834));
                // Each subkey whose name parses as a Version inside availableVersions yields one
                // kit key; other names, and subkeys that cannot be opened, are skipped.
                if (settingsKey is not null)
                {
                    var versionKeyNames = settingsKey.GetSubKeyNames();
                    foreach (var versionKeyName in versionKeyNames)
                    {
                        Version keyVersion;
                        if (!Version.TryParse(versionKeyName, out keyVersion))
                            continue;

                        if (!availableVersions.Contains(keyVersion))
                            continue;

                        using var engineKey = settingsKey.OpenSubKey(versionKeyName);
                        if (engineKey is null)
                            continue;

                        var info = new InstallKey(InstallKind.Kit, (PlatformVersion)keyVersion, toolInfo.bdzb, null, (PlatformVersion)keyVersion);
                        info.awew(RegistryHive.LocalMachine);
                        // engineKey.View is the view it was opened under, which is Registry32
                        // here.
                        info.awew(engineKey.View);
                        var indexName = engineKey.Name;
                        // The index path is derived the same way as in EnumerateRegistrySdks, with
                        // the base key's name and the following backslash cut off.
                        var indexPathOffset = baseKey.Name.Length + 1;
                        info.awez(indexName.Substring(indexPathOffset, indexName.Length - indexPathOffset));
                        info.awew(toolInfo);
                        yield return info;
                    }
                }

                string[] probePaths =
                {
                    Path.Combine(toolInfo.bdzb, StringTable4.airm(-661658672)),
                    Path.Combine(toolInfo.bdzb, StringTable4.airm(-661658642))
                };

                // versionInfo.awgz turns each probe path into versions. Distinct merges duplicates
                // found under both paths, and Intersect keeps only those also in
                // availableVersions. A version already yielded from the registry loop above is
                // yielded again here, since nothing removes it.
                foreach (var probedVersion in probePaths.SelectMany<string, Version>(versionInfo.awgz).Distinct().Intersect(availableVersions))
                {
                    var packageInfo = new InstallKey(InstallKind.Kit, (PlatformVersion)probedVersion, toolInfo.bdzb, null, (PlatformVersion)probedVersion);
                    packageInfo.awew(toolInfo);
                    yield return packageInfo;
                }
            }
        }
    }
}
