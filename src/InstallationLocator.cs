/*
 * Locates SDK installations and picks a default one. Installations are enumerated, grouped by name
 * with path equivalence, turned into candidates by CreateSdk and filtered by IsValidSdk. Unless
 * flags say otherwise, candidates are then ordered: first those reported by all the requested
 * sources, then newer versions, then by architecture match. The default root path is computed once
 * under a lazily created lock and cached in a static field. Helper probes follow executable links
 * to find the directory that really holds the host executable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Talrono.FX.IO;
using Talrono.FX.IO.Vfs;
using Talrono.FX.Math.Intervals;

static partial class InstallationLocator
{
    /// <summary>
    /// Cached root path. Only GetSdkRootPath writes it, under s_Lock, while GetDefaultSdkPath reads
    /// it without taking the lock.
    /// </summary>
    static String s_SdkRootPath;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    static Lock s_Lock;

    public static String LocateSdkPath(ProviderKind kind)
    {
        String directory = null;
        // With DynamicPath set, no roots are consulted and only the bare executable file name is
        // returned.
        if ((kind & ProviderKind.DynamicPath) == 0)
        {
            var roots = EnumerateEnvironmentRoots();

            if ((kind & ProviderKind.IgnoreProcessArchitecture) == 0)
            {
                var processArchitecture = RuntimeInformation.ProcessArchitecture;
                // Roots with the same architecture rank 0, compatible ones rank 1 or 2, and roots
                // with no architecture or an unrelated one rank Int32.MaxValue. OrderBy is stable,
                // so ties keep their environment order.
                roots = roots.OrderBy(x => x.Item2 is { } architecture ? ProcessHost.CompareArchitectures(architecture, processArchitecture) : Int32.MaxValue);
            }

            // The directory is null when there are no roots, and the bare name is then returned.
            directory = roots.Select(x => x.Item1).FirstOrDefault();
        }

        var path = ResourceStrings.Get(-939558743);

        if (directory != null)
            path = Path.Combine(directory, path);

        return path;
    }

    public static String GetDefaultSdkPath()
    {
        return s_SdkRootPath ?? GetSdkRootPath();
    }

    public static IEnumerable<IViewProvisionIntent> EnumerateSdks(ProviderKind kind)
    {
        return EnumerateSdksInRange(ValueInterval.Infinite<Version>(), kind);
    }

    public static IEnumerable<IViewProvisionIntent> EnumerateSdksInRange(ValueInterval<Version> range, ProviderKind kind)
    {
        // An empty range returns at once, without touching the file system.
        if (range.IsEmpty)
            return Array.Empty<IViewProvisionIntent>();

        var sdks = SearchSdks((Interval<Version>)VersionHelper.ExtendUpperBound(in range), kind);

        if ((kind & ProviderKind.IgnoreExecutableFlags) == 0)
        {
            var sources = SearchSources.None;
            if ((kind & ProviderKind.IgnoreHost) == 0)
                sources |= SearchSources.Environment;

            // Candidates whose sources include every requested source sort first. With IgnoreHost
            // set, sources is None, so the test is true for all candidates and this key ties them.
            var orderedSdks = sdks
                .OrderByDescending(x => (x.GetSources() & sources) == sources)
                .ThenByDescending(x => x.GetVersion());

            if ((kind & ProviderKind.IgnoreProcessArchitecture) == 0)
            {
                var processArchitecture = RuntimeInformation.ProcessArchitecture;
                orderedSdks = orderedSdks
                    .ThenByDescending(x => x.GetArchitecture() == processArchitecture);
                // On an x86 OS the secondary target is X86; otherwise it is the process
                // architecture. Candidates with a lower CompareArchitectures rank against that
                // target sort earlier.
                var targetArchitecture = ProcessHost.GetX86ArchitectureOrNull().GetValueOrDefault(processArchitecture);
                orderedSdks = orderedSdks
                    .ThenBy(x => ProcessHost.CompareArchitectures(x.GetArchitecture(), targetArchitecture));
            }

            sdks = orderedSdks;
        }

        return sdks;
    }

    static IEnumerable<IViewProvisionIntent> SearchSdks(Interval<Version> range, ProviderKind kind)
    {
        var view = FileSystemView.Local;

        // Installations whose names are equivalent paths form one group, each group becomes one
        // candidate through CreateSdk, and candidates that fail IsValidSdk are dropped.
        return EnumerateInstallations(kind, range)
            .GroupBy(x => x.GetName(), FileSystem.PathEquivalenceComparer)
            .Select(group => CreateSdk(group, view, range))
            .Where(sdk => IsValidSdk(sdk));
    }

    static string ProbeDirectory(string directory)
    {
        if (String.IsNullOrEmpty(directory))
            return null;

        // Returns the real directory of the host executable inside directory, or null when
        // directory is null or empty or the executable isn't there.
        return GetRealDirectory(Path.Combine(directory, HostPaths.GetExecutableFileName()));
    }

    static string GetRealDirectory(string filePath)
    {
        if (File.Exists(filePath))
            return Path.GetDirectoryName(GetRealFilePath(filePath));

        return null;
    }

    static IEnumerable<string> SearchDirectories(string name)
    {
        return
            from path in FileSearch.SearchExecutable(name)
            select Path.GetDirectoryName(GetRealFilePath(path))
            into directory
            where Directory.Exists(directory)
            select directory;
    }

    static string GetRealFilePath(string path)
    {
        // The ExecutableResolver mapping is applied before FileSystem.GetRealPath.
        return FileSystem.GetRealPath(ExecutableResolver.ResolveRealPath(path));
    }

    [StackTraceHidden]
    internal static string GetSdkRootPath()
    {
        // The lock is created on first use, and the cache is checked again inside it, so
        // concurrent first callers compute the path only once.
        using var scope = LazyInitializer.EnsureInitialized(ref s_Lock).EnterScope();

        if (s_SdkRootPath != null)
            return s_SdkRootPath;

        // The default ProviderKind has no flags set, so every ordering rule applies and the first
        // candidate is the preferred one.
        var sdks = EnumerateSdks(default);

        var sdk = sdks.FirstOrDefault();
        // Finding no SDK at all throws FileNotFoundException instead of caching or returning null.
        if (sdk == null)
            throw new FileNotFoundException(ResourceStrings.Get(-939557938), ResourceStrings.Get(-939558743));

        string path = sdk.MapPath(sdk.ReadOnlyPath());

        return s_SdkRootPath = path;
    }
}
