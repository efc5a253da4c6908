/*
 * Holds a fixed table of major.minor versions and helpers that normalize, format and filter
 * versions. TrimToMajorMinor and ToExclusiveUpperBound rewrite single versions and interval
 * bounds. OrderBySemanticVersion and SelectLatestReleases group items by the major.minor of a
 * semantic version taken from each item through a caller-supplied selector, and they return items
 * in source order. SelectLatestReleases checks the newest group against GetLatestVersion to decide
 * whether a group with only prereleases may still be returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Talrono.FX;
using Talrono.FX.Linq;
using Talrono.FX.Math.Intervals;
using Talrono.FX.Versioning;

internal static class VersionList {
    private static readonly Version s_Version10 = new(1, 0);
    private static readonly Version s_Version11 = new(1, 1);
    private static readonly Version s_Version20 = new(2, 0);
    private static readonly Version s_Version21 = new(2, 1);
    private static readonly Version s_Version22 = new(2, 2);
    private static readonly Version s_Version30 = new(3, 0);
    private static readonly Version s_Version31 = new(3, 1);
    private static readonly Version s_Version50 = new(5, 0);
    private static readonly Version s_Version60 = new(6, 0);
    private static readonly Version s_Version70 = new(7, 0);
    private static readonly Version s_Version80 = new(8, 0);
    private static readonly Version s_Version90 = new(9, 0);
    private static readonly Version s_Version100 = new(10, 0);

    public static bool IsMajorMinorOnly([NotNullWhen(false)] Version? version) {
        // A Version built from only major and minor has Build == -1. Null also counts as
        // major.minor only, which is why a false result guarantees a non-null argument.
        return version is null || version.Build == -1;
    }

    [return: NotNullIfNotNull(nameof(version))]
    public static Version? TrimToMajorMinor(Version? version) {
        // For example, 3.1.4 becomes a new 3.1. Null and values that are already two-part come
        // back as the same reference.
        return IsMajorMinorOnly(version) ? version : new Version(version.Major, version.Minor);
    }

    [return: NotNullIfNotNull(nameof(version))]
    public static string? FormatVersion(Version? version) => version?.ToString();

    [return: NotNullIfNotNull(nameof(version))]
    public static string? FormatSemanticVersion(SemanticVersion? version) => version?.ToString();

    /// <summary>
    /// Turns an inclusive upper bound into an exclusive bound on the next version at the same
    /// precision. For example, an inclusive 3.1 becomes an exclusive 3.2, and an inclusive 3.1.4
    /// becomes an exclusive 3.1.5. Exclusive bounds and four-part versions with a Revision are
    /// returned unchanged.
    /// </summary>
    public static ValueInterval<Version> ToExclusiveUpperBound(in ValueInterval<Version> interval) {
        var to = interval.To;

        if (to.Kind == IntervalBoundaryKind.Inclusive) {
            var v = to.Value;

            if (IsMajorMinorOnly(v)) {
                return interval with {
                    To = IntervalBoundary.Exclusive(new Version(v.Major, v.Minor + 1))
                };
            }
            else {
                if (v.Revision == -1) {
                    return interval with {
                        To = IntervalBoundary.Exclusive(new Version(v.Major, v.Minor, v.Build + 1))
                    };
                }
            }
        }

        return interval;
    }

    /// <summary>
    /// Despite the name, this keeps only one item per major.minor: the one with the greatest
    /// semantic version. The kept items are ordered by their own position in the source. For
    /// example, 2.1.0, 2.1.3, 3.0.0 yields 2.1.3, 3.0.0.
    /// </summary>
    public static IEnumerable<T> OrderBySemanticVersion<T>(IEnumerable<T> source, Func<T, SemanticVersion?> by) {
        ExceptionPolyfills.ThrowIfNull(source);
        ExceptionPolyfills.ThrowIfNull(by);

        return source.Select((i, index) => {
                                 var semanticVersion = by(i);
                                 return (Index: index, Item: i, SemanticVersion: semanticVersion);
                             })
                     .GroupBy(pair => (pair.SemanticVersion.Major, pair.SemanticVersion.Minor))
                     .Select(g => g.MaxBy(i => i.SemanticVersion))
                     .OrderBy(i => i.Index)
                     .Select(i => i.Item);
    }

    public static IEnumerable<T> SelectLatestReleases<T>(IEnumerable<T> source, Func<T, SemanticVersion?> by) {
        ExceptionPolyfills.ThrowIfNull(source);
        ExceptionPolyfills.ThrowIfNull(by);

        // The grouping is enumerated twice, by MaxBy and by the query below, so it is memoized.
        var sg = source.Select((i, index) => {
                                   var sv = by(i);
                                   return (Index: index, Item: i, SemanticVersion: sv);
                               })
                       .GroupBy(i => (i.SemanticVersion.Major, i.SemanticVersion.Minor))
                       .Memoize();

        // lg is the group with the highest major.minor. It stays set only when it is not below the
        // latest known version.
        var lg = sg.MaxBy(g => g.Key);

        if (lg is not null) {
            var v = GetLatestVersion();
            if (lg.Key.CompareTo((v.Major, v.Minor)) < 0)
                lg = null;
        }

        // Items from all groups are flattened back into their original source order.
        return from g in sg
               from i in SelectGroupItems(g)
               orderby i.Index
               select i.Item;

        IEnumerable<(int Index, T Item, SemanticVersion? SemanticVersion)> SelectGroupItems(
            IGrouping<(int Major, int Minor), (int Index, T Item, SemanticVersion? SemanticVersion)> g) {
            // A group that has at least one release (no Prerelease) yields only its releases. A
            // group with only prereleases yields everything if it is lg and nothing otherwise. For
            // example, with 10.0 as the latest version, a lone 10.0.0-preview.1 is kept but a lone
            // 8.0.0-rc.1 is dropped.
            var releases = g.Where(i => i.SemanticVersion.Prerelease is null).Memoize();
            if (releases.Any())
                return releases;
            if (g == lg)
                return g;
            return Array.Empty<(int Index, T Item, SemanticVersion? SemanticVersion)>();
        }
    }

    public static Version GetVersion1_0() => s_Version10;

    public static Version GetVersion1_1() => s_Version11;

    public static Version GetVersion2_0() => s_Version20;

    public static Version GetVersion2_1() => s_Version21;

    public static Version GetVersion2_2() => s_Version22;

    public static Version GetVersion3_0() => s_Version30;

    public static Version GetVersion3_1() => s_Version31;

    public static Version GetVersion5_0() => s_Version50;

    public static Version GetVersion6_0() => s_Version60;

    public static Version GetVersion7_0() => s_Version70;

    public static Version GetVersion8_0() => s_Version80;

    public static Version GetVersion9_0() => s_Version90;

    public static Version GetVersion10_0() => s_Version100;

    /// <summary>
    /// The list runs in ascending order, so GetMinimumVersion and GetLatestVersion match its first
    /// and last entries.
    /// </summary>
    public static IEnumerable<Version> GetAllVersions() =>
        new[] {
            GetVersion1_0(),
            GetVersion1_1(),
            GetVersion2_0(),
            GetVersion2_1(),
            GetVersion2_2(),
            GetVersion3_0(),
            GetVersion3_1(),
            GetVersion5_0(),
            GetVersion6_0(),
            GetVersion7_0(),
            GetVersion8_0(),
            GetVersion9_0(),
            GetVersion10_0()
        };

    public static Version GetMinimumVersion() => GetVersion1_0();

    public static Version GetLatestVersion() => GetVersion10_0();
}
