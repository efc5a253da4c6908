/*
 * Finds candidate SDK installation directories from several sources and yields each one lazily as
 * an SdkInstallation marked with where it was found. EnumerateInstallations tries the sources in a
 * fixed order: environment-variable roots, the running process's own directory, one OS-specific
 * locator, host directories, and directories searched for the host executable. ProviderKind flags
 * switch sources off, and ExcludeEnvironment also switches off the host and path sources. Every
 * method is an iterator, so no file system or registry access happens until the caller enumerates,
 * and a caller that stops early never reaches the later sources. Results are not deduplicated, so
 * one directory can come back from more than one source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Talrono.FX;
using Talrono.FX.IO;
using Talrono.FX.Math.Intervals;
using Microsoft.Win32;

static partial class InstallationLocator
{
    /// <summary>
    /// Results come in source order, so a caller taking the first match gets an environment root
    /// ahead of any process, platform, host or path result.
    /// </summary>
    public static IEnumerable<SdkInstallation> EnumerateInstallations(ProviderKind flags, Interval<Version> versionRange)
    {
        // Each exclusion is tested by masking with its bit, so combined flags such as
        // ExcludeEnvironment | ExcludePath still disable this block.
        if ((flags & ProviderKind.ExcludeEnvironment) == 0)
        {
            foreach (var (path, architecture) in EnumerateEnvironmentRoots())
            {
                // GetFullPath makes a relative variable value absolute against the current
                // directory before it is stored.
                var installation = new SdkInstallation(Path.GetFullPath(path), architecture);
                installation.SetSources(SearchSources.Environment);
                yield return installation;
            }
        }

        // The process source also needs ProcessHost.IsSupportedRuntime to return true, besides not
        // being excluded.
        if ((flags & ProviderKind.ExcludeProcess) == 0 && ProcessHost.IsSupportedRuntime())
        {
            var thisExePath = ProcessHost.GetProcessFileName();
            if (thisExePath != null)
            {
                var thisExeFileName = Path.GetFileName(thisExePath);
                var executableFileName = HostPaths.GetExecutableFileName();

                // The process's directory counts only when the running executable's file name
                // equals the host executable name under the file system's path comparison, that
                // is, when this program is the host itself.
                if (thisExeFileName.Equals(
                    executableFileName,
                    FileSystem.PathComparison))
                {
                    var thisExeDir = Path.GetDirectoryName(thisExePath);

                    // GetDirectoryName gives null or empty for a root path, and no installation
                    // can be built from that, so the case is skipped.
                    if (!String.IsNullOrEmpty(thisExeDir))
                    {
                        // The architecture is the process's own, because the running binary is the
                        // installation's host.
                        var installation = new SdkInstallation(
                            thisExeDir,
                            RuntimeInformation.ProcessArchitecture);
                        installation.SetSources(SearchSources.Process);
                        installation.Description = executableFileName;
                        yield return installation;
                    }
                }
            }
        }

        IEnumerable<SdkInstallation> platformInstallations;
        // Only one locator runs, picked by the current OS. The Windows locator takes no version
        // range, and any other OS contributes nothing.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            platformInstallations = Locators.WindowsLocator.Locate();
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            platformInstallations = Locators.MacOsLocator.Locate(versionRange);
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            platformInstallations = Locators.LinuxLocator.Locate(versionRange);
        else
            platformInstallations = Array.Empty<SdkInstallation>();

        foreach (var i in platformInstallations)
            yield return i;

        // Both bits are in the mask. For example, flags = ExcludeHost gives a nonzero result and
        // skips this block, while the path block below still runs.
        if ((flags & (ProviderKind.ExcludeEnvironment | ProviderKind.ExcludeHost)) == 0)
        {
            foreach (var dir in EnumerateHostDirectories())
            {
                // Host directories carry no architecture (null).
                var installation = new SdkInstallation(Path.GetFullPath(dir), null);
                installation.SetSources(SearchSources.Host);
                yield return installation;
            }
        }

        if ((flags & (ProviderKind.ExcludeEnvironment | ProviderKind.ExcludePath)) == 0)
        {
            var executableFileName = HostPaths.GetExecutableFileName();
            // Directories from SearchDirectories are stored as given, with no GetFullPath, unlike
            // the environment and host sources.
            foreach (var dir in SearchDirectories(executableFileName))
            {
                var installation = new SdkInstallation(dir, null);
                installation.SetSources(SearchSources.Path);
                installation.Description = executableFileName;
                yield return installation;
            }
        }
    }

    /// <summary>
    /// Reads two environment variables whose names come from resource strings. The first gives a
    /// root with no stated architecture and the second an X86 root. A path is yielded only if
    /// Directory.Exists confirms it after normalizing.
    /// </summary>
    static IEnumerable<(string Path, Architecture? Architecture)> EnumerateEnvironmentRoots()
    {
        string envPath = NormalizePath(Environment.GetEnvironmentVariable(ResourceStrings.Get(-939558583)));

        if (Directory.Exists(envPath))
        {
            yield return (envPath, null);
        }

        string envX86Path = NormalizePath(Environment.GetEnvironmentVariable(ResourceStrings.Get(-939558553)));

        if (Directory.Exists(envX86Path))
        {
            yield return (envX86Path, Architecture.X86);
        }
    }

    static IEnumerable<string> EnumerateHostDirectories()
    {
        // The first variable goes through NormalizeFilePath and the second through NormalizePath.
        // Each result is yielded only if it is an existing directory.
        string dir = NormalizeFilePath(Environment.GetEnvironmentVariable(ResourceStrings.Get(-939558512)));
        if (Directory.Exists(dir))
            yield return dir;

        dir = NormalizePath(Environment.GetEnvironmentVariable(ResourceStrings.Get(-939558519)));
        if (Directory.Exists(dir))
            yield return dir;
    }

    static partial class Locators
    {
        public static class MacOsLocator
        {
            /// <summary>
            /// Checks two fixed paths from resource strings. The second, when valid, is tagged X64
            /// and the first has no architecture.
            /// </summary>
            public static IEnumerable<SdkInstallation> Locate(Interval<Version> versionRange)
            {
                var dir = ResourceStrings.Get(-939558899);
                if (DirectoryValidator.IsValidDirectory(dir))
                    yield return new SdkInstallation(dir, null);

                dir = ResourceStrings.Get(-939558865);
                if (DirectoryValidator.IsValidDirectory(dir))
                    yield return new SdkInstallation(dir, Architecture.X64);
            }
        }

        public static partial class DirectoryValidator
        {
            /// <summary>
            /// For each platform root from ToolDiscovery, a manifest reader lists the entries under
            /// one resource-string name and resolves each to a path. Only paths that
            /// DirectoryValidator accepts become installations.
            /// </summary>
            public static IEnumerable<SdkInstallation> EnumerateDiscoveredDirectories()
            {
                foreach (var root in ToolDiscovery.GetPlatforms(default))
                {
                    var reader = ManifestReader.CreateProvider(root);
                    foreach (var entry in reader.Enumerate(ResourceStrings.Get(-939558835), EnumerationFlags.None))
                    {
                        var dir = reader.TryGetPath(entry);
                        if (IsValidDirectory(dir))
                            yield return new SdkInstallation(dir, null);
                    }
                }
            }
        }

        public static class LinuxLocator
        {
            /// <summary>
            /// Yields a fixed system path, then a path relative to the user profile, then versioned
            /// directories matching the product's own version, each kept only if DirectoryValidator
            /// accepts it.
            /// </summary>
            public static IEnumerable<SdkInstallation> Locate(Interval<Version> versionRange)
            {
                var dir = ResourceStrings.Get(-939558429);
                if (DirectoryValidator.IsValidDirectory(dir))
                    yield return new SdkInstallation(dir, null);

                string userDir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                dir = Path.Combine(userDir, ResourceStrings.Get(-939558885));
                if (DirectoryValidator.IsValidDirectory(dir))
                    yield return new SdkInstallation(dir, null);

                foreach (var i in EnumerateVersionDirectories(Talrono.Evsatia.NET.Deployment.ProductInformationService.Default.Version))
                    yield return i;

                IEnumerable<SdkInstallation> EnumerateVersionDirectories(Version version)
                {
                    // The span runs from the product version to the next major version. For
                    // example, 3.2 gives 3.2 to 4.0.
                    var range =
                        ValueInterval.Create(
                            version,
                            new Version(version.Major + 1, 0));

                    // If the caller's versionRange shares nothing with that span, the directory
                    // scan is skipped entirely.
                    if (!versionRange.Overlaps(range))
                        yield break;

                    var baseDir = ResourceStrings.Get(-939558433);
                    if (!Directory.Exists(baseDir))
                        yield break;

                    // Both placeholders of the pattern receive the major version, so for 3.2 each
                    // gets 3.
                    var pattern = string.Format(ResourceStrings.Get(-939558455), version.Major, version.Major);
                    // EnumerateDirectories with no SearchOption matches only immediate children of
                    // baseDir, not deeper levels.
                    foreach (var i in Directory.EnumerateDirectories(baseDir, pattern))
                    {
                        if (DirectoryValidator.IsValidDirectory(i))
                            yield return new SdkInstallation(i, null);
                    }
                }
            }
        }

        public static partial class WindowsLocator
        {
            public static IEnumerable<SdkInstallation> Locate()
            {
                var osArchitecture = RuntimeInformation.OSArchitecture;

                // A 32-bit OS has only one Program Files folder and one registry view, so
                // everything found there is tagged X86.
                if (osArchitecture == Architecture.X86)
                {
                    var dir = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                        ResourceStrings.Get(-939558743));
                    if (IsValidInstallDirectory(dir))
                        yield return new SdkInstallation(dir, Architecture.X86);

                    foreach (var i in EnumerateRegistryDefaults(RegistryView.Default, Architecture.X86))
                        yield return i;
                }
                else
                {
                    // On a 64-bit OS the ProgramFilesX86 folder holds 32-bit installs, which is
                    // why a hit there is tagged X86.
                    string programFilesDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

                    var etorDir = Path.Combine(programFilesDir, ResourceStrings.Get(-939558743));
                    if (IsValidInstallDirectory(etorDir))
                    {
                        yield return new SdkInstallation(
                            etorDir,
                            Architecture.X86);
                    }

                    // An environment variable named by a resource string can name the native
                    // Program Files folder. If Empty.Nullify turns it into null, the ProgramFiles
                    // special folder is used.
                    string alternateProgramFilesDir = Empty.Nullify(Environment.GetEnvironmentVariable(ResourceStrings.Get(-939557982)));
                    if (alternateProgramFilesDir == null)
                        alternateProgramFilesDir = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    // When both folder lookups give the same directory, it was already checked as
                    // X86, so it is not yielded again under the OS architecture.
                    if (!FileSystem.PathsAreEquivalent(alternateProgramFilesDir, programFilesDir))
                    {
                        var dir = Path.Combine(alternateProgramFilesDir, ResourceStrings.Get(-939558743));
                        if (IsValidInstallDirectory(dir))
                        {
                            yield return new SdkInstallation(
                                dir,
                                osArchitecture);
                        }
                    }

                    // The 32-bit registry view is tagged X86 and the 64-bit view the OS
                    // architecture, matching how the two Program Files folders are tagged.
                    foreach (var i in EnumerateRegistryDefaults(RegistryView.Registry32, Architecture.X86))
                        yield return i;

                    foreach (var i in EnumerateRegistryDefaults(RegistryView.Registry64, osArchitecture))
                        yield return i;
                }
            }

            /// <summary>
            /// Uses the same choice of registry views as Locate, but each result's architecture
            /// comes from the registry subkey name rather than from the view.
            /// </summary>
            public static IEnumerable<SdkInstallation> EnumerateRegisteredInstallations()
            {
                                if (RuntimeInformation.OSArchitecture == Architecture.X86)
                {
                    foreach (var i in EnumerateRegistryInstallations(RegistryView.Default))
                        yield return i;
                }
                else
                {
                    foreach (var i in EnumerateRegistryInstallations(RegistryView.Registry32))
                        yield return i;

                    foreach (var i in EnumerateRegistryInstallations(RegistryView.Registry64))
                        yield return i;
                }
            }

            static IEnumerable<SdkInstallation> EnumerateRegistryInstallations(RegistryView view)
            {
                // OpenSubKey returns null for a missing key, and using accepts null. Keys stay
                // open while the caller iterates and are closed when enumeration finishes or the
                // enumerator is disposed.
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var key = baseKey.OpenSubKey(ResourceStrings.Get(-939558110)))
                {
                    if (key == null)
                        yield break;

                    foreach (var name in key.GetSubKeyNames())
                    {
                        Architecture architecture;
                        // Subkey names are compared case-insensitively with three resource strings
                        // mapped to X86, X64 and Arm64. Any other name is skipped.
                        if (name.Equals(ResourceStrings.Get(-939558028), StringComparison.OrdinalIgnoreCase))
                            architecture = Architecture.X86;
                        else if (name.Equals(ResourceStrings.Get(-939558022), StringComparison.OrdinalIgnoreCase))
                            architecture = Architecture.X64;
                        else if (name.Equals(ResourceStrings.Get(-939558048), StringComparison.OrdinalIgnoreCase))
                            architecture = Architecture.Arm64;
                        else
                            continue;

                        using (var subKey = key.OpenSubKey(name))
                        {
                            if (subKey == null)
                                continue;

                            // A string value directly on the subkey wins. Only when that value is
                            // missing or not a string is the nested key consulted. A string naming
                            // a missing directory yields nothing and does not fall back.
                            if (subKey.GetValue(ResourceStrings.Get(-939557996)) is string dir)
                            {
                                if (Directory.Exists(dir))
                                    yield return new SdkInstallation(dir, architecture);
                            }
                            else
                            {
                                using (var nestedKey = subKey.OpenSubKey(ResourceStrings.Get(-939558002)))
                                {
                                    if (nestedKey != null)
                                    {
                                        var nestedDir = nestedKey.GetValue(ResourceStrings.Get(-939557955)) as string;
                                        // A missing or non-string nested value becomes null, which
                                        // Directory.Exists rejects, so nothing is yielded.
                                        if (Directory.Exists(nestedDir))
                                            yield return new SdkInstallation(nestedDir, architecture);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Under one registry key, reads the same value name from two subkeys in turn. Each
            /// value naming an existing directory is yielded with the architecture the caller
            /// passed.
            /// </summary>
            static IEnumerable<SdkInstallation> EnumerateRegistryDefaults(RegistryView view, Architecture? architecture)
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var key = baseKey.OpenSubKey(ResourceStrings.Get(-939558692)))
                {
                    if (key == null)
                        yield break;

                    using (var subKey = key.OpenSubKey(ResourceStrings.Get(-939558682)))
                    {
                        // The null-conditional handles a missing subkey, and a missing or
                        // non-string value ends up null, which Directory.Exists rejects.
                        var dir = subKey?.GetValue(ResourceStrings.Get(-939558118)) as string;
                        if (Directory.Exists(dir))
                            yield return new SdkInstallation(dir, architecture);
                    }

                    using (var subKey = key.OpenSubKey(ResourceStrings.Get(-939558135)))
                    {
                        var dir = subKey?.GetValue(ResourceStrings.Get(-939558118)) as string;
                        if (Directory.Exists(dir))
                            yield return new SdkInstallation(dir, architecture);
                    }
                }
            }
        }
    }
}
