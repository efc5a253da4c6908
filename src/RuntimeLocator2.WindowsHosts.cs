/*
 * Finds host locations on Windows from Program Files folders, registry install-location values,
 * and toolchain store queries. EnumerateHosts is the entry used by the main enumeration: it checks
 * Program Files folders chosen by OS architecture, then reads install locations from the 32-bit
 * and 64-bit registry views. EnumerateRegistryHosts reads per-architecture setup subkeys, and
 * EnumerateRegistryViewHosts runs it over one or both views. Registry keys opened inside these
 * iterators stay open between yielded items and are disposed when enumeration ends or the caller
 * disposes the enumerator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Talrono.FX;
using Talrono.FX.IO;
using Microsoft.Win32;

static partial class RuntimeLocator2
{
    static partial class Placeholders
    {
        public static partial class ArchitectureCaches
        {
            /// <summary>
            /// For each local store, a resolver queries one fixed name, and each resolved path is
            /// yielded only if ContainsHost accepts it.
            /// </summary>
            public static IEnumerable<PlatformTarget2> EnumerateToolchainHosts()
            {
                foreach (LocalStore store in ShellToolLocator.EnumerateStores(RuntimeKind.Default))
                {
                    var resolver = SdkResolver.Create(store);
                    foreach (VersionedName3 name in resolver.Query(StringTable4.GetString(-661663309), QueryOptions.None))
                    {
                        string path = resolver.GetPath(name);
                        if (ContainsHost(path))
                            yield return new PlatformTarget2(path, null);
                    }
                }
            }
        }

        public static partial class WindowsLocator
        {
            /// <summary>
            /// Enumerates host paths by inspecting the registry.
            /// </summary>
            public static IEnumerable<PlatformTarget2> EnumerateRegistryHosts(RegistryView view)
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (RegistryKey setupKey = baseKey.OpenSubKey(StringTable4.GetString(-661662978)))
                {
                    // OpenSubKey returns null for a missing key, so a machine without the setup
                    // key yields nothing.
                    if (setupKey == null)
                        yield break;

                    // Subkey names are matched case-insensitively against three names mapped to
                    // X86, X64 and Arm64; any other subkey is ignored.
                    foreach (string name in setupKey.GetSubKeyNames())
                    {
                        Architecture architecture;
                        if (name.Equals(StringTable4.GetString(-661675472), StringComparison.OrdinalIgnoreCase))
                            architecture = Architecture.X86;
                        else if (name.Equals(StringTable4.GetString(-661653116), StringComparison.OrdinalIgnoreCase))
                            architecture = Architecture.X64;
                        else if (name.Equals(StringTable4.GetString(-661674322), StringComparison.OrdinalIgnoreCase))
                            architecture = Architecture.Arm64;
                        else
                            continue;

                        using (RegistryKey architectureKey = setupKey.OpenSubKey(name))
                        {
                            if (architectureKey == null)
                                continue;

                            // The `as string` cast turns a missing or non-string value into null.
                            string installLocation = architectureKey.GetValue(StringTable4.GetString(-661663064)) as string;
                            // The nested fallback key is read only when the value is absent; a
                            // value that names a missing directory yields nothing and does not
                            // fall back.
                            if (installLocation != null)
                            {
                                if (Directory.Exists(installLocation))
                                    yield return new PlatformTarget2(installLocation, architecture);
                            }
                            else
                            {
                                using (RegistryKey subKey = architectureKey.OpenSubKey(StringTable4.GetString(-661663054)))
                                {
                                    if (subKey != null)
                                    {
                                        string path = subKey.GetValue(StringTable4.GetString(-662110189)) as string;
                                        if (Directory.Exists(path))
                                            yield return new PlatformTarget2(path, architecture);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Enumerates host paths by known predetermined directories.
            /// </summary>
            public static IEnumerable<PlatformTarget2> EnumerateHosts()
            {
                // A null architecture takes the else branch, just as a 64-bit one does.
                Architecture? osArchitecture = RuntimeEnvironment.GetCompatibleOsArchitecture();
                if (osArchitecture == Architecture.X86)
                {
                    // On a 32-bit OS only the single Program Files folder and the default registry
                    // view are checked.
                    string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), StringTable4.GetString(-662048252));
                    if (ContainsHost(path))
                        yield return new PlatformTarget2(path, Architecture.X86);

                    foreach (var host in EnumerateInstallLocations(RegistryView.Default, Architecture.X86))
                        yield return host;
                }
                else
                {
                    string programFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                    string path = Path.Combine(programFilesX86, StringTable4.GetString(-662048252));
                    if (ContainsHost(path))
                        yield return new PlatformTarget2(path, Architecture.X86);

                    // When the environment variable gives null, the ProgramFiles special folder is
                    // used instead.
                    string programFiles = Empty.Nullify(Environment.GetEnvironmentVariable(StringTable4.GetString(-661652731)));
                    if (programFiles == null)
                        programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

                    // A 32-bit process on 64-bit Windows gets the x86 folder for ProgramFiles, so
                    // this check keeps the same folder from being yielded twice.
                    if (!FileSystem.PathsAreEquivalent(programFiles, programFilesX86))
                    {
                        path = Path.Combine(programFiles, StringTable4.GetString(-662048252));
                        // This folder is tagged with the OS architecture, which may be null.
                        if (ContainsHost(path))
                            yield return new PlatformTarget2(path, osArchitecture);
                    }

                    // Entries from the 32-bit view are tagged X86, while those from the 64-bit
                    // view carry the OS architecture.
                    foreach (var host in EnumerateInstallLocations(RegistryView.Registry32, Architecture.X86))
                        yield return host;

                    foreach (var host in EnumerateInstallLocations(RegistryView.Registry64, osArchitecture))
                        yield return host;
                }
            }

            /// <summary>
            /// Reads the same value name from two subkeys under one root key and yields each
            /// existing directory with the given architecture; a missing subkey yields null through
            /// `?.`, and Directory.Exists rejects it.
            /// </summary>
            public static IEnumerable<PlatformTarget2> EnumerateInstallLocations(RegistryView view, Architecture? architecture)
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (RegistryKey rootKey = baseKey.OpenSubKey(StringTable4.GetString(-661663209)))
                {
                    if (rootKey == null)
                        yield break;

                    using (RegistryKey key = rootKey.OpenSubKey(StringTable4.GetString(-661663031)))
                    {
                        string path = key?.GetValue(StringTable4.GetString(-661654499)) as string;
                        if (Directory.Exists(path))
                            yield return new PlatformTarget2(path, architecture);
                    }

                    using (RegistryKey key = rootKey.OpenSubKey(StringTable4.GetString(-661663019)))
                    {
                        string path = key?.GetValue(StringTable4.GetString(-661654499)) as string;
                        if (Directory.Exists(path))
                            yield return new PlatformTarget2(path, architecture);
                    }
                }
            }

            public static IEnumerable<PlatformTarget2> EnumerateRegistryViewHosts()
            {
                // This uses RuntimeInformation.OSArchitecture, whereas EnumerateHosts uses
                // GetCompatibleOsArchitecture; on x86 only the default view is read, otherwise the
                // 32-bit view comes before the 64-bit view.
                if (RuntimeInformation.OSArchitecture == Architecture.X86)
                {
                    foreach (var host in EnumerateRegistryHosts(RegistryView.Default))
                        yield return host;
                }
                else
                {
                    foreach (var host in EnumerateRegistryHosts(RegistryView.Registry32))
                        yield return host;

                    foreach (var host in EnumerateRegistryHosts(RegistryView.Registry64))
                        yield return host;
                }
            }
        }
    }
}
