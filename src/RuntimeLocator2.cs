/*
 * Finds runtime directories on the local file system. Enumeration queries directories for a
 * version interval, merges equivalent paths, keeps those that exist and, unless Unordered is set,
 * sorts them by environment source, version and architecture. LocateRuntime takes the first result
 * under a lazily created lock and caches it for GetCachedRuntimeDirectory.
 */
using Talrono.FX.IO;
using Talrono.FX.IO.Vfs;
using Talrono.FX.Math.Intervals;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// Provides access to zero installations.
/// </summary>
static partial class RuntimeLocator2
{
    /// <summary>
    /// Written only inside the lock in LocateRuntime; it is read outside the lock as a fast path.
    /// </summary>
    static string? cachedPath;
    static Lock? syncLock;

    /// <summary>
    /// With NoLookup set, nothing is searched and only the table name is returned; otherwise it is
    /// joined to the best candidate directory.
    /// </summary>
    public static string FindRuntimeDirectory(SearchFlags options)
    {
        string? location = null;
        if ((options & SearchFlags.NoLookup) == 0)
        {
            var locations = EnumerateArchitectureCandidates();
            if ((options & SearchFlags.AnyArchitecture) == 0)
            {
                var currentProcess = RuntimeInformation.ProcessArchitecture;
                locations = locations
                    .OrderBy(x => x.Item2 is Architecture architecture ? RuntimeEnvironment.CompareArchitectures(currentProcess, architecture) : 0);
            }

            location = locations.Select(x => x.Item1).FirstOrDefault();
        }

        string fsPath = StringTable4.Get(-662048252);
        if (location != null)
            fsPath = Path.Combine(location, fsPath);

        return fsPath;
    }

    public static string GetCachedRuntimeDirectory()
    {
        // On a cache miss, LocateRuntime checks the cache again under the lock.
        return cachedPath ?? LocateRuntime();
    }

    public static IEnumerable<FileSystemSource> EnumerateRuntimes(SearchFlags options)
    {
        var versionRange = ValueInterval.Infinite<Version>();
        return EnumerateMatchingRuntimes(versionRange, options);
    }

    public static IEnumerable<FileSystemSource> EnumerateMatchingRuntimes(ValueInterval<Version> versionRange, SearchFlags options)
    {
        // An empty interval returns no sources without querying.
        if (versionRange.IsEmpty)
            return Array.Empty<FileSystemSource>();

        var list = EnumerateMatchingRuntimes(FrameworkVersions.ToInterval(ref versionRange), options);

        if ((options & SearchFlags.Unordered) == 0)
        {
            var sources = ValueSources.None;

            if ((options & SearchFlags.NoEnvironment) == 0)
                sources |= ValueSources.Environment;

            // Sort keys in order: sources matching Environment first (with NoEnvironment the mask
            // is None and this key is the same for all), then highest version, then exact process
            // architecture, then the CompareArchitectures rank.
            var ordered = list
                .OrderByDescending(x => (x.Sources & sources) != 0)
                .ThenByDescending(x => x.Version);

            if ((options & SearchFlags.AnyArchitecture) == 0)
            {
                var processArchitecture = RuntimeInformation.ProcessArchitecture;
                ordered = ordered.ThenByDescending(x => x.Architecture == processArchitecture);
                // The target is the OS architecture only on an X86 OS; otherwise it is the process
                // architecture.
                var targetArchitecture = RuntimeEnvironment.GetCompatibleOsArchitecture().GetValueOrDefault(processArchitecture);
                ordered = ordered.ThenBy(x => RuntimeEnvironment.CompareArchitectures(targetArchitecture, x.Architecture));
            }

            list = ordered;
        }

        return list;
    }

    static IEnumerable<FileSystemSource> EnumerateMatchingRuntimes(Interval<Version> versionRange, SearchFlags options)
    {
        var fileSystem = FileSystemView.Local;
        // Grouping with the path-equivalence comparer merges duplicate hits for one directory, so
        // each yields a single source, and only existing sources are kept.
        return CreateDirectoryQuery(versionRange, options)
            .GroupBy(x => x.Path, FileSystem.PathEquivalenceComparer)
            .Select(x => new FileSystemSource(fileSystem, x.Key, versionRange))
            .Where(x => x.Exists);
    }

    static string? FindLibraryDirectory(string? rootPath)
    {
        // A null or empty root yields null without touching the file system.
        if (string.IsNullOrEmpty(rootPath))
            return null;

        return GetDirectoryOfRealFile(Path.Combine(rootPath, Platform.GetPlatformName()));
    }

    static string? GetDirectoryOfRealFile(string? filePath)
    {
        // File.Exists returns false for null, so null never reaches GetRealFilePath.
        if (!File.Exists(filePath))
            return null;

        return Path.GetDirectoryName(GetRealFilePath(filePath!));
    }

    static IEnumerable<string> EnumerateExistingDirectories(string path)
    {
        // Candidates become full paths, and only existing directories remain.
        return PathProbe.EnumerateCandidates(path)
            .Select(Path.GetFullPath)
            .Where(Directory.Exists);
    }

    static string GetRealFilePath(string path) => FileSystem.GetRealPath(ProjectFileLocator.FindProjectFile(path));

    [StackTraceHidden]
    internal static string LocateRuntime()
    {
        // The cache is checked again inside the lock, so concurrent first callers share one search
        // and one cached result.
        using (LazyInitializer.EnsureInitialized(ref syncLock).EnterScope())
        {
            if (cachedPath != null)
                return cachedPath;

            var source = EnumerateRuntimes(SearchFlags.None).FirstOrDefault();
            if (source == null)
                throw new FileNotFoundException(StringTable4.Get(-661662896), StringTable4.Get(-662048252));

            string location = source.Resolve(source.Root);
            cachedPath = location;
            return location;
        }
    }
}
