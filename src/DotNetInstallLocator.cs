/*
 * Finds installed runtime builds for a version range, ranks them, and builds installation records
 * from registry and file-system lookups. FindInstallations trims the range, gathers candidates
 * and, unless DontPrioritize is set, sorts them newest first with architecture and flavor
 * tie-breakers. CreateInstallation filters by architecture, resolves a path through
 * FindInstallPath (registry first, then an optional Program Files probe) and attaches a query
 * result that callers share through a ref cache. CurrentProcessOnly narrows matching to the
 * running process, DontPrioritize maps to unordered or fast-linear settings, and
 * BlindDiscoveryDisabled turns off the file-system fallback.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Talrono.FX;
using Talrono.FX.Math.Intervals;
using Microsoft.Win32;

static partial class DotNetInstallLocator
{
    /// <summary>
    /// Only the Full flavor yields a result: the targets are copied into a new list, so later
    /// changes to the caller's sequence do not show in targetList, and the kind for the
    /// installation's profile is returned. Mono throws NotSupportedException, and any other flavor,
    /// Core included, falls through to the SwitchExpressionException.
    /// </summary>
    public static string GetRuntimeTargets(IInstallationInfo installation, IEnumerable<string> targets, out IReadOnlyList<string> targetList)
    {
        if (installation is null)
            throw new ArgumentNullException(StringTable4.Get(-661682662));
        if (targets is null)
            throw new ArgumentNullException(StringTable4.Get(-661652368));

        switch (installation.Flavor)
        {
            case RuntimeFlavor.Full:
                var w = new List<string>();
                w.AddRange(targets);
                targetList = new ReadOnlyListWrapper2<string>(w);
                return installation.GetKind(installation.Profile);

            case RuntimeFlavor.Mono:
                throw new NotSupportedException(StringTable4.Get(-661652455));
        }

        throw new SwitchExpressionException(installation.Flavor);
    }

    public static IEnumerable<IInstallationInfo> FindInstallations(
        ValueInterval<Version> versionRange,
        DiscoveryOptions options)
    {
        if (versionRange.IsEmpty)
            return Array.Empty<IInstallationInfo>();

        var infos = EnumerateIntervalCandidates((Interval<Version>)FrameworkVersions2.TrimRange(versionRange), options);

        // Sort keys in order are version descending, then ArchitectureMismatchRank, then
        // GetKindPriority, and the two tie-breakers apply only when CurrentProcessOnly is clear.
        // The ordering is lazy, so nothing is enumerated until the caller iterates.
        if ((options & DiscoveryOptions.DontPrioritize) == 0)
        {
            var ordered = infos.OrderByDescending(x => x.Version);

            if ((options & DiscoveryOptions.CurrentProcessOnly) == 0)
            {
                ordered = ordered
                    .ThenBy(ArchitectureMismatchRank)
                    .ThenBy(GetKindPriority);
            }

            infos = ordered;
        }

        return infos;
    }

    private static int ArchitectureMismatchRank(IInstallationInfo installation)
    {
        // The expected architecture comes from the installation's own major version: 17 or higher
        // expects X64 and anything lower expects X86. For example, 16.11 on X64 ranks 1 and sorts
        // after 16.11 on X86, which ranks 0.
        var hostArch =
            installation.Version.Major >= 17 ? Architecture.X64 :
            Architecture.X86;

        if (installation.Architecture == hostArch)
            return 0;

        return 1;
    }

    /// <summary>
    /// Lower sorts first, so Full comes before Core and Core before Mono. An unlisted flavor gets
    /// int.MaxValue and lands last.
    /// </summary>
    private static int GetKindPriority(IInstallationInfo installation)
    {
        switch (installation.Flavor)
        {
            case RuntimeFlavor.Full: return 0;
            case RuntimeFlavor.Core: return 1;
            case RuntimeFlavor.Mono: return 2;
        }

        return int.MaxValue;
    }

    private static IEnumerable<IInstallationInfo> FindAllInstallations(
        ValueInterval<Version> versionRange, DiscoveryOptions options)
    {
        return
            FilterByVersion(FrameworkVersions2.Version120()).
            Concat(FilterByVersion(FrameworkVersions2.Version140()));

        IEnumerable<IInstallationInfo> FilterByVersion(Version version)
        {
            if (!versionRange.Contains(version))
                return Array.Empty<IInstallationInfo>();

            return EnumerateVersion(version, options);
        }
    }

    private static BitFlags2 GetWowFlags(DiscoveryOptions options)
    {
        var flags = BitFlags2.None;

        if ((options & DiscoveryOptions.DontPrioritize) == DiscoveryOptions.DontPrioritize)
            flags |= BitFlags2.Unordered;

        return flags;
    }

    private static bool MatchesKind(RuntimeFlavor flavor, DiscoveryOptions options)
    {
        if ((options & DiscoveryOptions.CurrentProcessOnly) == 0)
            return true;

        return flavor == RuntimeDetector.GetInstance();
    }

    private static bool MatchesArchitecture(Architecture architecture, DiscoveryOptions options)
    {
        if ((options & DiscoveryOptions.CurrentProcessOnly) == 0)
            return true;

        return architecture == RuntimeInformation.ProcessArchitecture;
    }

    /// <summary>
    /// An exclusive upper bound at 4.0 is moved to an exclusive bound at the 5.0 release; only
    /// Major and Minor are matched, so 4.0 with any build or revision counts. Any other range comes
    /// back unchanged, including one with an inclusive 4.0 bound.
    /// </summary>
    internal static ValueInterval<Version> Trim(in ValueInterval<Version> range)
    {
        var upperBoundary = range.To;

        if (
            upperBoundary.Kind == IntervalBoundaryKind.Exclusive &&
            upperBoundary.Value is { Major: 4, Minor: 0 }
            )
        {
            var r = range;
            r.To = IntervalBoundary.Exclusive(FrameworkVersions.GetRelease5_0());
            return r;
        }

        return range;
    }

    internal static DiscoveryChannels BuildSearchOptions(DiscoveryOptions options)
    {
        var channels = DiscoveryChannels.Default;
        if ((options & DiscoveryOptions.DontPrioritize) == DiscoveryOptions.DontPrioritize)
            channels |= DiscoveryChannels.FastLinear;
        return channels;
    }

    internal static IInstallationInfo? CreateInstallation(
        Version version,
        Architecture architecture,
        RegistryView registryView,
        DiscoveryOptions options,
        IInstallationInfo sharedMetadataHolder,
        ref Optional<object?> sharedSource)
    {
        if (!MatchesArchitecture(architecture, options))
            return null;

        var path = FindInstallPath(version, architecture, registryView, options);
        if (path is null)
            return null;

        // sharedSource caches the FindFirstMatch result across calls that pass the same variable.
        // The first call to reach this point queries and stores the result, and later calls reuse
        // it even when it is null. Calls that returned early above leave the cache untouched.
        object? source;
        if (sharedSource.HasValue)
        {
            source = sharedSource.Value;
        }
        else
        {
            source = FindFirstMatch(version, options);
            sharedSource = source;
        }

        return new InstallationInfo(path, version, architecture,
            sharedMetadataHolder, source);
    }

    internal static string? FindInstallPath(
        Version version,
        Architecture architecture,
        RegistryView registryView,
        DiscoveryOptions options)
    {
        var path = FindRegistryInstallPath(version, registryView);

        // The registry path wins. The Program Files probe runs only if the registry gave nothing
        // and BlindDiscoveryDisabled is clear.
        if ((options & DiscoveryOptions.BlindDiscoveryDisabled) == 0)
        {
            path ??= FindProgramFilesPath(version, architecture);
        }

        return path;
    }

    internal static string? FindRegistryInstallPath(Version version, RegistryView registryView)
    {
        using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView);

        using var key = baseKey.OpenSubKey(FormattableString.Invariant(FormattableStringFactory.Create(StringTable4.Get(-661652444), version)));
        if (key is null)
            return null;

        // A value that is not a string becomes null, and Directory.Exists returns false for null.
        // So a missing value, a wrong value type and a directory that does not exist all yield
        // null.
        var path = key.GetValue(StringTable4.Get(-661652257)) as string;
        if (!Directory.Exists(path))
            return null;

        return path;
    }

    internal static string? FindProgramFilesPath(Version version, Architecture architecture)
    {
        // Both architectures are probed under Program Files (x86). X64 adds one more folder
        // segment, any architecture other than X86 or X64 gives null, and the folder counts only
        // if the marker file exists in it.
        var path = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
            StringTable4.Get(-662440012),
            version.ToString(),
            StringTable4.Get(-661652694));

        if (architecture == Architecture.X64)
            path = Path.Combine(path, StringTable4.Get(-661675301));

        else if (architecture != Architecture.X86)
            return null;

        if (!HasMarkerFile(path))
            return null;

        return path;
    }

    internal static bool HasMarkerFile(string path)
    {
        return File.Exists(Path.Combine(path, StringTable4.Get(-661652704)));
    }

    internal static object? FindFirstMatch(Version version, DiscoveryOptions options)
    {
        // Only the single given version is queried. Unordered is cleared so the query stays
        // ordered even under DontPrioritize, and the first result, or null, is returned.
        return InstallationQuery.Query(
            ValueInterval.Degenerate(version),
            GetWowFlags(options) & ~BitFlags2.Unordered).FirstOrDefault();
    }

    internal static bool HasSecondaryMarkerFile(string path)
    {
        return File.Exists(Path.Combine(path, StringTable4.Get(-661652704)));
    }
}
