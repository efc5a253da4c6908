/*
 * Locates installed runtimes by gathering candidate directories from several sources and ranking
 * them. FindRuntimeDirectory picks one environment candidate and returns a file path inside it,
 * while SearchRuntimesInInterval ranks every runtime found within a version interval by source,
 * version and architecture. GetRuntimeRoot caches the first runtime's resolved directory in a
 * static field guarded by a lazily created lock. The nested source classes build their candidate
 * sequences by concatenating per-source enumerations, with listing-file entries kept only when
 * they contain the runtime file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using Talrono.FX.IO;
using Talrono.FX.Math.Intervals;

#nullable enable

static partial class RuntimeLocator
{
    static string? _defaultInstallationDirectory;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    static Lock? _defaultInstallationDirectoryLock;

    /// <summary>
    /// Unless DisableEnvironmentVariables is set, the first environment candidate wins. The stable
    /// OrderBy only moves candidates matching the process architecture ahead and otherwise keeps
    /// their order; for example, [(A, X86), (B, X64)] in an X64 process yields B. When nothing is
    /// found or the flag is set, the bare file name is returned.
    /// </summary>
    public static string FindRuntimeDirectory(SearchFlags options)
    {
        string? resultPath = null;

        if ((options & SearchFlags.DisableEnvironmentVariables) == 0)
        {
            var candidates = EnumerateEnvironmentCandidates();

            if ((options & SearchFlags.DisableArchitecturePrioritization) == 0)
            {
                var processArchitecture = RuntimeInformation.ProcessArchitecture;
                candidates = candidates.OrderBy(p => p.Item2 == processArchitecture ? 0 : 1);
            }

            resultPath = candidates.Select(p => p.Item1).FirstOrDefault();
        }

        const string fileName = Evsatia.FileName;
        return resultPath is not null ? Path.Combine(resultPath, fileName) : fileName;
    }

    /// <summary>
    /// Reads the cache without locking; only a miss goes through LocateRuntimeRoot, which checks
    /// the cache again under the lock.
    /// </summary>
    public static string GetRuntimeRoot() => _defaultInstallationDirectory ?? LocateRuntimeRoot();

    public static IEnumerable<IViewProvisionIntent> EnumerateRuntimes(SearchFlags options) => SearchRuntimesInInterval(ValueInterval.Infinite<Version>(), options);

    public static IEnumerable<IViewProvisionIntent> SearchRuntimesInInterval(ValueInterval<Version> versionInterval, SearchFlags options)
    {
        // An empty interval returns before any search is made.
        if (versionInterval.IsEmpty)
            return Array.Empty<IViewProvisionIntent>();

        var result = SearchRuntimes(VersionList.ToInterval(versionInterval), options);

        if ((options & SearchFlags.DisablePrioritization) == 0)
        {
            // Prioritize the results.

            var searchOptions = ConfigSources.None;
            if ((options & SearchFlags.DisablePathPrioritization) == 0)
                searchOptions |= ConfigSources.Environment;

            // Ordering keys, in turn: entries from Environment sources first (only when path
            // prioritization is on; otherwise the key is false for all), then newer versions, then
            // a match with the process architecture, then a match with the OS architecture, which
            // defaults to the process architecture when unknown. The sort is deferred and runs
            // when the result is enumerated.
            var orderedResult = result
                .OrderByDescending(p => (p.Sources & searchOptions) != 0)
                .ThenByDescending(p => p.Version);

            if ((options & SearchFlags.DisableArchitecturePrioritization) == 0)
            {
                var processArchitecture = RuntimeInformation.ProcessArchitecture;
                orderedResult = orderedResult.ThenByDescending(p => p.Architecture == processArchitecture);

                var preferredArchitecture = HostEnvironment.GetOSArchitecture().GetValueOrDefault(processArchitecture);
                orderedResult = orderedResult.ThenBy(p => p.Architecture == preferredArchitecture ? 0 : 1);
            }

            result = orderedResult;
        }
        return result;
    }

    /// <summary>
    /// Returns the directory holding the real path of the executable file inside directory, or null
    /// when directory is null or empty or that file does not exist.
    /// </summary>
    static string? ResolveParent(string? directory)
    {
        if (string.IsNullOrEmpty(directory))
            return null;

        return ResolvePath(Path.Combine(directory, FileSystemUtilities.GetExecutableFileName()));
    }

    static string? ResolvePath(string path)
    {
        if (File.Exists(path))
            return Path.GetDirectoryName(ResolveFile(path));
        else
            return null;
    }

    static string ResolveFile(string path)
    {
        return FileSystem.GetRealPath(UriUtils.LocalFileUri(path));
    }

    [StackTraceHidden]
    internal static string LocateRuntimeRoot()
    {
        // LazyInitializer creates the lock object on first use, and the recheck inside keeps two
        // threads from both searching. Only a successful lookup is cached, so a missing runtime
        // throws FileNotFoundException again on every call.
        lock (LazyInitializer.EnsureInitialized(ref _defaultInstallationDirectoryLock))
        {
            if (_defaultInstallationDirectory != null)
                return _defaultInstallationDirectory;

            var runtime = EnumerateRuntimes(SearchFlags.None).FirstOrDefault();
            if (runtime == null)
                throw new FileNotFoundException(StringTable2.GetString(1680951795), Evsatia.FileName);

            return _defaultInstallationDirectory = runtime.Resolve(runtime.GetPath());
        }
    }

    static partial class RuntimeSources
    {
        public static partial class LinuxSearch
        {
            public static IEnumerable<RuntimeIdentifier> GetPrimarySources(Interval<Version> versionInterval)
            {
                return DefaultRuntimeSources.GetDefaultSources(versionInterval).Concat(EnumerateLinuxCandidates(versionInterval));
            }
        }

        public static partial class RegistryRuntimeSources
        {
            public static IEnumerable<RuntimeIdentifier> GetRegistrySources()
            {
                return EnumerateAllViewsCandidates().Concat(EnumerateProgramFilesCandidates());
            }

            static bool ContainsRuntime(string directory)
            {
                return File.Exists(Path.Combine(directory, StringTable2.GetString(1680951748)));
            }
        }

        public static partial class EnvironmentRuntimeSources
        {
            public static IEnumerable<RuntimeIdentifier> GetEnvironmentSources(Interval<Version> versionInterval)
            {
                return DefaultRuntimeSources.GetDefaultSources(versionInterval).Concat(EnumerateUserHomeCandidates());
            }
        }

        public static partial class DefaultRuntimeSources
        {
            public static IEnumerable<RuntimeIdentifier> GetDefaultSources(Interval<Version> versionInterval)
            {
                return GetListedSources(versionInterval).Concat(EnumeratePackageCandidates());
            }

            static IEnumerable<RuntimeIdentifier> GetListedSources(Interval<Version> versionInterval)
            {
                // The base list carries no architecture. When the requested interval overlaps the
                // range starting at the multi-architecture version, per-architecture lists, named
                // by appending a suffix to the base path, are added, each tagged with its
                // architecture.
                string listPath = StringTable2.GetString(1680953000);

                var result = ReadCandidates(listPath, null);

                var architectureSpecificInterval = Interval.Inclusive<Version>(VersionList.GetMultiArchitectureVersion(), null);
                if (versionInterval.Overlaps(architectureSpecificInterval))
                {
                    result = result
                        .Concat(ReadCandidates(listPath + StringTable2.GetString(1680953077), Architecture.X86))
                        .Concat(ReadCandidates(listPath + StringTable2.GetString(1680953082), Architecture.X64))
                        .Concat(ReadCandidates(listPath + StringTable2.GetString(1680953071), Architecture.Arm))
                        .Concat(ReadCandidates(listPath + StringTable2.GetString(1680952850), Architecture.Arm64));
                }

                return result;
            }

            /// <summary>
            /// A missing listing file yields an empty sequence; otherwise a line is kept only if it
            /// names a directory containing the runtime file, and that filtering runs when the
            /// sequence is enumerated.
            /// </summary>
            static IEnumerable<RuntimeIdentifier> ReadCandidates(string listPath, Architecture? architecture)
            {
                if (File.Exists(listPath))
                {
                    return TextEnumerables.EnumerateLines(listPath)
                        .Where(IsValidRuntimeDirectory)
                        .Select(directory => new RuntimeIdentifier(directory, architecture));
                }

                return Array.Empty<RuntimeIdentifier>();
            }

            /// <summary>
            /// NotNullWhen(true) lets callers treat directory as non-null after a true result.
            /// </summary>
            public static bool IsValidRuntimeDirectory([NotNullWhen(true)] string? directory)
            {
                return !string.IsNullOrEmpty(directory) && File.Exists(Path.Combine(directory, Evsatia.FileName));
            }
        }
    }
}
