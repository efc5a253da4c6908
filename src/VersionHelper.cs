/*
 * Provides version helpers for versions without a build part and for widening an inclusive upper
 * bound to the next exclusive one. It also filters version-tagged items, either to the latest per
 * major.minor or to stable releases. A fixed list of known major.minor versions is created lazily
 * and cached in static fields. GetLatestVersion feeds SelectLatestMinorGroup, which keeps an
 * all-prerelease group only when it is the newest and not below that version.
 */
using Talrono.FX;
using Talrono.FX.Linq;
using Talrono.FX.Math.Intervals;
using Talrono.FX.Versioning;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

static class VersionHelper
{
    /// <summary>
    /// Caches for the GetVersionNN accessors; each one is assigned on its first call and reused
    /// afterwards.
    /// </summary>
    static Version? s_v1;
    static Version? s_v1_1;
    static Version? s_v2;
    static Version? s_v2_1;
    static Version? s_v2_2;
    static Version? s_v3;
    static Version? s_v3_1;
    static Version? s_v5;
    static Version? s_v6;
    static Version? s_v7;
    static Version? s_v8;
    static Version? s_v9;
    static Version? s_v10;

    /// <summary>
    /// A Version built from only major and minor reports Build as -1, so null or 2.1 counts as
    /// unspecified, but 2.1.0 does not.
    /// </summary>
    public static bool IsUnspecifiedBuild([NotNullWhen(false)] Version? version) =>
        version == null || version.Build == -1;

    [return: NotNullIfNotNull(nameof(version))]
    public static Version? StripBuild(Version? version) =>
        IsUnspecifiedBuild(version) ? version : new Version(version!.Major, version.Minor);

    [return: NotNullIfNotNull(nameof(version))]
    public static string? ToVersionString(Version? version) => version?.ToString();

    [return: NotNullIfNotNull(nameof(version))]
    public static string? ToSemanticString(SemanticVersion? version) => version?.ToString();

    public static ValueInterval<Version> ExtendUpperBound(in ValueInterval<Version> interval)
    {
        // Transform "to inclusive 1.2" into "to exclusive 1.3".

        if (interval.To.Kind == IntervalBoundaryKind.Inclusive)
        {
            var v = interval.To.Value;

            // An inclusive 1.2 becomes an exclusive 1.3, which covers every 1.2.x.
            if (IsUnspecifiedBuild(v))
            {
                var result = interval;
                result.To = IntervalBoundary.Exclusive(new Version(v.Major, v.Minor + 1));
                return result;
            }
            else if (v.Revision == -1)
            {
                var result = interval;
                result.To = IntervalBoundary.Exclusive(new Version(v.Major, v.Minor, v.Build + 1));
                return result;
            }
        }

        return interval;
    }

    public static IEnumerable<T> SelectLatestPerMinor<T>(IEnumerable<T> collection, Func<T, SemanticVersion> getVersion)
    {
        ExceptionPolyfills.ThrowIfNull(collection);
        ExceptionPolyfills.ThrowIfNull(getVersion);

        // Tags each item with its position, keeps the highest version for each major.minor and
        // then restores input order; for example, 6.0.1, 6.0.3 and 7.0.0 yield 6.0.3 and then
        // 7.0.0.
        return
            collection
            .Select((x, m) => (InternalOrder: m, Element: x, Version: getVersion(x)))
            .GroupBy(i => (i.Version.Major, i.Version.Minor))
            .Select(g => g.MaxBy(i => i.Version))
            .OrderBy(i => i.InternalOrder)
            .Select(i => i.Element);
    }

    public static IEnumerable<T> SelectLatestMinorGroup<T>(IEnumerable<T> collection, Func<T, SemanticVersion> getVersion)
    {
        ExceptionPolyfills.ThrowIfNull(collection);
        ExceptionPolyfills.ThrowIfNull(getVersion);

        var groups =
            collection
            .Select((x, m) => (InternalOrder: m, Element: x, Version: getVersion(x)))
            .GroupBy(i => (i.Version.Major, i.Version.Minor))
            .Memoize();

        // The highest major.minor group is the candidate for keeping prereleases, subject to the
        // check against GetLatestVersion below.
        var latest = groups.MaxBy(g => g.Key);

        if (latest != null)
        {
            var product = GetLatestVersion();
            // A newest group below the latest known version loses that status; with
            // GetLatestVersion at 10.0, a 9.0 group does not qualify, but a 10.0 or 11.0 group
            // does.
            if (latest.Key.CompareTo((product.Major, product.Minor)) < 0)
                latest = null;
        }

        return
            groups
            .SelectMany(IEnumerable<(int InternalOrder, T Element, SemanticVersion Version)> (g) =>
            {
                // Stable items, those without a prerelease tag, are kept. An all-prerelease group
                // survives only if it is the qualifying latest group. So 9.0.0 with 10.0.0-rc.1
                // keeps both, while an input of only 8.0.0-preview yields nothing.
                var stable = g.Where(i => i.Version.Prerelease == null).Memoize();
                if (stable.Any())
                    return stable;
                if (g == latest)
                    return g;
                return [];
            })
            .OrderBy(i => i.InternalOrder)
            .Select(i => i.Element);
    }

    /// <summary>
    /// Gets version 1.0 instance.
    /// </summary>
    public static Version GetVersion10() => s_v1 ??= new Version(1, 0);

    /// <summary>
    /// Gets version 1.1 instance.
    /// </summary>
    public static Version GetVersion11() => s_v1_1 ??= new Version(1, 1);

    /// <summary>
    /// Gets version 2.0 instance.
    /// </summary>
    public static Version GetVersion20() => s_v2 ??= new Version(2, 0);

    /// <summary>
    /// Gets version 2.1 instance.
    /// </summary>
    public static Version GetVersion21() => s_v2_1 ??= new Version(2, 1);

    /// <summary>
    /// Gets version 2.2 instance.
    /// </summary>
    public static Version GetVersion22() => s_v2_2 ??= new Version(2, 2);

    /// <summary>
    /// Gets version 3.0 instance.
    /// </summary>
    public static Version GetVersion30() => s_v3 ??= new Version(3, 0);

    /// <summary>
    /// Gets version 3.1 instance.
    /// </summary>
    public static Version GetVersion31() => s_v3_1 ??= new Version(3, 1);

    /// <summary>
    /// Gets version 5.0 instance.
    /// </summary>
    public static Version GetVersion50() => s_v5 ??= new Version(5, 0);

    /// <summary>
    /// Gets version 6.0 instance.
    /// </summary>
    public static Version GetVersion60() => s_v6 ??= new Version(6, 0);

    /// <summary>
    /// Gets version 7.0 instance.
    /// </summary>
    public static Version GetVersion70() => s_v7 ??= new Version(7, 0);

    /// <summary>
    /// Gets version 8.0 instance.
    /// </summary>
    public static Version GetVersion80() => s_v8 ??= new Version(8, 0);

    /// <summary>
    /// Gets version 9.0 instance.
    /// </summary>
    public static Version GetVersion90() => s_v9 ??= new Version(9, 0);

    /// <summary>
    /// Gets version 10.0 instance.
    /// </summary>
    public static Version GetVersion100() => s_v10 ??= new Version(10, 0);

    /// <summary>
    /// Enumerates all known versions.
    /// </summary>
    public static IEnumerable<Version> EnumerateVersions()
    {
        // Ascending order; 4.0 is not in the list.
        yield return GetVersion10();
        yield return GetVersion11();
        yield return GetVersion20();
        yield return GetVersion21();
        yield return GetVersion22();
        yield return GetVersion30();
        yield return GetVersion31();
        yield return GetVersion50();
        yield return GetVersion60();
        yield return GetVersion70();
        yield return GetVersion80();
        yield return GetVersion90();
        yield return GetVersion100();
    }

    /// <summary>
    /// The lowest supported Evsatia.NET version instance.
    /// </summary>
    public static Version GetMinimumVersion() => GetVersion10();

    /// <summary>
    /// The latest version of Evsatia.NET instance.
    /// </summary>
    public static Version GetLatestVersion() => GetVersion100();
}
