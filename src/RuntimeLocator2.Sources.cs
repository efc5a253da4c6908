/*
 * Builds a lazy sequence of candidate runtime host locations in a fixed priority order:
 * directories named by environment variables, the running process's own directory, the OS-specific
 * locators, environment-given search roots, and directories found for the platform name.
 * SearchFlags bits switch off whole groups, and NoEnvironment also turns off the search-root and
 * path groups. Each candidate built here is tagged with its source through SetKind, and some also
 * get an architecture and a Suffix. Nothing runs until the caller enumerates, and a caller that
 * stops early never reaches the later groups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Talrono.FX.IO;
using Talrono.FX.Math.Intervals;

static partial class RuntimeLocator2
{
    /// <summary>
    /// Enumerates potential host paths.
    /// </summary>
    public static IEnumerable<PlatformTarget2> EnumerateMatchingRuntimes(Interval<Version> versions, SearchFlags flags)
    {
        // The environment group is skipped only when the NoEnvironment bit is set.
        if ((flags & SearchFlags.NoEnvironment) == 0)
        {
            foreach (var (path, architecture) in EnumerateArchitectureCandidates())
            {
                // GetFullPath turns a relative variable value into an absolute path based on the
                // current directory.
                var target = new PlatformTarget2(Path.GetFullPath(path), architecture);
                target.SetKind(ValueSources.Environment);
                yield return target;
            }
        }

        // Only on the core runtime is the process executable itself considered a host.
        if ((flags & SearchFlags.NoProcess) == 0 && RuntimeEnvironment.IsCoreRuntime())
        {
            string processPath = RuntimeEnvironment.GetProcessPath();
            if (processPath != null)
            {
                string fileName = Path.GetFileName(processPath);
                string platformName = Platform.GetPlatformName();
                // The executable counts as a host only when its file name equals the platform
                // name, compared with the file system's case rule.
                if (fileName.Equals(platformName, FileSystem.PathComparison))
                {
                    string directory = Path.GetDirectoryName(processPath);
                    // GetDirectoryName gives null or empty for a root path or a bare file name,
                    // and those are skipped.
                    if (!string.IsNullOrEmpty(directory))
                    {
                        // The running process's own architecture is known exactly, so it is
                        // recorded.
                        var target = new PlatformTarget2(directory, RuntimeInformation.ProcessArchitecture);
                        target.SetKind(ValueSources.Process);
                        target.Suffix = platformName;
                        yield return target;
                    }
                }
            }
        }

        IEnumerable<PlatformTarget2> hosts;
        // The Windows locator takes no version interval, and an unrecognised OS adds no hosts.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            hosts = Placeholders.WindowsLocator.EnumerateHosts();
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            hosts = Placeholders.MacOsLocator.EnumerateHosts(versions);
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            hosts = Placeholders.LinuxLocator.EnumerateHosts(versions);
        else
            hosts = Array.Empty<PlatformTarget2>();

        foreach (var host in hosts)
            yield return host;

        // Setting either of the two bits disables this group.
        if ((flags & (SearchFlags.NoEnvironment | SearchFlags.NoSearchRoots)) == 0)
        {
            foreach (string root in EnumerateSearchRoots())
            {
                // Search roots carry no architecture (null).
                var target = new PlatformTarget2(Path.GetFullPath(root), null);
                target.SetKind(ValueSources.Host);
                yield return target;
            }
        }

        if ((flags & (SearchFlags.NoEnvironment | SearchFlags.NoPath)) == 0)
        {
            string platformName = Platform.GetPlatformName();
            // Each directory returned for the platform name is tagged Path and keeps that name as
            // Suffix, like the process candidate.
            foreach (string directory in EnumerateExistingDirectories(platformName))
            {
                var target = new PlatformTarget2(directory, null);
                target.SetKind(ValueSources.Path);
                target.Suffix = platformName;
                yield return target;
            }
        }
    }

    /// <summary>
    /// Reads two environment variables in order; the first gives a candidate with unknown
    /// architecture, the second one tagged X86.
    /// </summary>
    static IEnumerable<ValueTuple<string, Architecture?>> EnumerateArchitectureCandidates()
    {
        string path = FindLibraryDirectory(Environment.GetEnvironmentVariable(StringTable4.GetString(-661663561)));
        // Directory.Exists returns false for null or empty, so a variable that resolves to nothing
        // is dropped.
        if (Directory.Exists(path))
            yield return (path, null);

        path = FindLibraryDirectory(Environment.GetEnvironmentVariable(StringTable4.GetString(-661663419)));
        if (Directory.Exists(path))
            yield return (path, Architecture.X86);
    }

    /// <summary>
    /// Enumerates directories that should potentially contain a host and are specified by environment variables.
    /// </summary>
    static IEnumerable<string> EnumerateSearchRoots()
    {
        // The first root is resolved through GetDirectoryOfRealFile and the second through
        // FindLibraryDirectory; each is kept only if the directory exists.
        string directory = GetDirectoryOfRealFile(Environment.GetEnvironmentVariable(StringTable4.GetString(-661663378)));
        if (Directory.Exists(directory))
            yield return directory;

        directory = FindLibraryDirectory(Environment.GetEnvironmentVariable(StringTable4.GetString(-661663369)));
        if (Directory.Exists(directory))
            yield return directory;
    }
}
