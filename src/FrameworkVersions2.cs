/*
 * Maps version numbers onto one ascending list of known versions (2.0, 3.5, 4.0, 12.0, 14.0, 15.0,
 * 16.0, 17.0, 18.0) and answers lookups against it. KnownVersions yields that list.
 * FirstKnownAtLeast, LastKnownAtMost, VersionRange and KnownVersionsIn all scan it in order and
 * depend on it staying sorted. ToSupportedVersion, TryNormalize and ToSupportedVersionStrict form
 * a chain that turns an incoming version into one of these entries using WindowsVersions release
 * thresholds. ToMajorMinor, IsBaseVersion and NormalizeUpperBound reduce versions to their base
 * form and turn inclusive upper bounds into exclusive ones.
 */
#nullable enable

using Talrono.FX;
using Talrono.FX.Math.Intervals;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

static class FrameworkVersions2
{
    /// <summary>
    /// Cache fields, each null until its VersionNN accessor is first called; after that the
    /// accessor returns the same instance every time.
    /// </summary>
    static Version? netFramework20;
    static Version? netFramework35;
    static Version? version40;
    static Version? version120;
    static Version? version140;
    static Version? version150;
    static Version? version160;
    static Version? version170;
    static Version? version180;

    /// <summary>
    /// Returns the first entry of the ascending list that is at least the target: 13.0 gives 14.0,
    /// and anything above 18.0 gives null.
    /// </summary>
    public static Version? FirstKnownAtLeast(Version? target)
    {
        if (target == null)
            return null;
        return KnownVersions().FirstOrDefault(version => version >= target);
    }

    /// <summary>
    /// Returns the last entry at or below the limit: 13.0 gives 12.0, and anything below 2.0 gives
    /// null.
    /// </summary>
    public static Version? LastKnownAtMost(Version? limit)
    {
        if (limit == null)
            return null;
        return KnownVersions().LastOrDefault(version => version <= limit);
    }

    /// <summary>
    /// Calls the selector lazily on each version in range, in ascending order, and stops at the
    /// first Optional that has a value. If no version matches, the tuple is default, so the
    /// returned version is null.
    /// </summary>
    public static Version? FirstWithResult<TResult>(Version? from, Version? to, Func<Version, Optional<TResult>> selector, out TResult result)
    {
        if (selector == null)
            throw new ArgumentNullException(nameof(selector));

        var match = VersionRange(from, to)
            .Select(version => (version, selector(version)))
            .FirstOrDefault(x => x.Item2.HasValue);

        result = match.Item2.GetValueOrDefault()!;
        return match.Item1;
    }

    public static Version? FirstMatching(Version? from, Version? to, Func<Version, bool> predicate)
    {
        if (predicate == null)
            throw new ArgumentNullException(nameof(predicate));

        return VersionRange(from, to).FirstOrDefault(predicate);
    }

    /// <summary>
    /// Both bounds are inclusive and a null bound is open. Breaking at the first version above the
    /// upper bound is valid only because the list is ascending. For example, from 3.0 to 15.0
    /// yields 3.5, 4.0, 12.0, 14.0 and 15.0.
    /// </summary>
    static IEnumerable<Version> VersionRange(Version? from, Version? to)
    {
        foreach (var version in KnownVersions())
        {
            if (from != null && version < from)
                continue;
            if (to != null && version > to)
                break;
            yield return version;
        }
    }

    /// <summary>
    /// Thresholds are tested from newest to oldest, so the first match wins. At or above Release150
    /// only build and revision are dropped. Older versions collapse to a fixed entry, and anything
    /// below Release80 gives null.
    /// </summary>
    public static Version? ToSupportedVersion(Version? vsVersion)
    {
        if (vsVersion == null)
            return null;

        if (vsVersion >= WindowsVersions.Release150())
            return new Version(vsVersion.Major, vsVersion.Minor);
        if (vsVersion >= WindowsVersions.Release140())
            return Version140();
        if (vsVersion >= WindowsVersions.Release120())
            return Version120();
        // The 11 band shares 12.0 with the 12 band, because the list has no 11 entry.
        if (vsVersion >= WindowsVersions.Release110())
            return Version120();
        if (vsVersion >= WindowsVersions.Release100())
            return Version40();
        if (vsVersion >= WindowsVersions.Release90())
            return Version35();
        if (vsVersion >= WindowsVersions.Release80())
            return Version20();
        return null;
    }

    /// <summary>
    /// A null input counts as success with a null output. A non-null input fails only when
    /// ToSupportedVersion finds no band.
    /// </summary>
    public static bool TryNormalize(Version? vsVersion, out Version? toolsVersion)
    {
        if (vsVersion == null)
        {
            toolsVersion = null;
            return true;
        }

        toolsVersion = ToSupportedVersion(vsVersion);
        return toolsVersion != null;
    }

    /// <summary>
    /// Null passes through as null. An unmappable version raises InvalidCastException rather than
    /// returning null.
    /// </summary>
    [return: NotNullIfNotNull("vsVersion")]
    public static Version? ToSupportedVersionStrict(Version? vsVersion)
    {
        if (!TryNormalize(vsVersion, out var toolsVersion))
            throw new InvalidCastException(string.Format("Version {0} cannot be mapped to a supported version.", vsVersion));
        return toolsVersion;
    }

    public static Version? GetMappedVersion(Version? vsVersion, bool useLatestPatch)
    {
        if (vsVersion == null)
            return null;

        // Packs major and minor into one integer so a single comparison orders by major, then
        // minor: 15.9 gives 15009 and maps to 2.1.526, and 16.2 gives 16002 and maps to 2.1.818.
        int key = vsVersion.Major * 1000 + vsVersion.Minor;
        // useLatestPatch matters only in this top band, choosing patch 402 over 401.
        if (key >= 16200)
            return new Version(2, 2, useLatestPatch ? 402 : 401);
        if (key >= 16002)
            return new Version(2, 1, 818);
        if (key >= 15009)
            return new Version(2, 1, 526);
        if (key >= 15007)
            return new Version(2, 1, 202);
        if (key >= 15003)
            return new Version(1, 1, 14);
        if (key >= 15000)
            return FrameworkVersions.GetVersion11();
        return null;
    }

    [return: NotNullIfNotNull("version")]
    public static Version? ToMajorMinor(Version? version)
    {
        if (version == null)
            return null;

        int major = version.Major;
        int minor = version.Minor;
        int build = version.Build;

        // Below 15, any 4.x collapses to the cached 4.0 and any 3.5.x to 3.5. Other majors fall
        // through to the build check below.
        if (major < 15)
        {
            if (major == 4)
                return Version40();
            if (major == 3 && minor == 5)
                return Version35();
        }
        else if (minor != 0)
        {
            // From 15 on, only the major counts: 16.4.2 becomes 16.0.
            return new Version(major, 0);
        }

        // A version without a build is returned as the same instance; otherwise the build and
        // revision are dropped, so 12.0.3 becomes 12.0.
        return build == -1 ? version : new Version(major, minor);
    }

    /// <summary>
    /// Null counts as base, which is why NotNullWhen(false) holds. Any build number makes a version
    /// non-base. Below 15, only 4.x needs minor 0, so 3.5 is base; from 15 on, minor must be 0.
    /// </summary>
    public static bool IsBaseVersion([NotNullWhen(false)] Version? version)
    {
        if (version == null)
            return true;
        if (version.Build != -1)
            return false;

        int major = version.Major;
        int minor = version.Minor;
        if (major < 15)
            return major != 4 || minor == 0;
        return minor == 0;
    }

    [return: NotNullIfNotNull("version")]
    public static string? FormatVersion(Version? version) => version?.ToString();

    /// <summary>
    /// Only inclusive upper bounds are rewritten, each as the exclusive start of the next step. A
    /// base version of 15 or later covers its whole major: ≤16.0 becomes &lt;17.0. A base version
    /// below 15 is left unchanged. A non-base bound without a revision steps its last part: ≤16.4.2
    /// becomes &lt;16.4.3, and ≤4.5 becomes &lt;4.6. A bound with a revision is left unchanged.
    /// </summary>
    internal static ValueInterval<Version> NormalizeUpperBound(in ValueInterval<Version> interval)
    {
        if (interval.To.Kind == IntervalBoundaryKind.Inclusive)
        {
            var to = interval.To.Value;
            if (IsBaseVersion(to))
            {
                if (to.Major >= 15)
                    return interval with { To = IntervalBoundary.Exclusive(new Version(to.Major + 1, 0)) };
            }
            else if (to.Revision == -1)
            {
                if (to.Build != -1)
                    return interval with { To = IntervalBoundary.Exclusive(new Version(to.Major, to.Minor, to.Build + 1)) };
                return interval with { To = IntervalBoundary.Exclusive(new Version(to.Major, to.Minor + 1)) };
            }
        }
        return interval;
    }

    public static Version Version20() => netFramework20 ??= new Version(2, 0);

    public static Version Version35() => netFramework35 ??= new Version(3, 5);

    public static Version Version40() => version40 ??= new Version(4, 0);

    public static Version Version120() => version120 ??= new Version(12, 0);

    public static Version Version140() => version140 ??= new Version(14, 0);

    public static Version Version150() => version150 ??= new Version(15, 0);

    public static Version Version160() => version160 ??= new Version(16, 0);

    public static Version Version170() => version170 ??= new Version(17, 0);

    public static Version Version180() => version180 ??= new Version(18, 0);

    /// <summary>
    /// The yield order must stay ascending; the ordered scans above rely on it.
    /// </summary>
    public static IEnumerable<Version> KnownVersions()
    {
        yield return Version20();
        yield return Version35();
        yield return Version40();
        yield return Version120();
        yield return Version140();
        yield return Version150();
        yield return Version160();
        yield return Version170();
        yield return Version180();
    }

    public static Version GetDefaultVersion() => Version20();

    public static Version GetLatestVersion() => Version180();

    /// <summary>
    /// An inclusive lower bound such as 16.4 is first lowered to 16.0, so the 16.0 band survives
    /// the intersection. If 16.0 is present, 16.4 itself is added, and everything below 16.4 is
    /// then dropped. For example, [16.4, 18.0] gives 16.4, 17.0 and 18.0.
    /// </summary>
    public static IEnumerable<Version> KnownVersionsIn(ValueInterval<Version> interval)
    {
        if (interval.IsEmpty)
            return Array.Empty<Version>();

        Version? from = null;
        Version? originalFrom = null;

        if (interval.From.Kind == IntervalBoundaryKind.Inclusive)
        {
            from = interval.From.Value;
            if (from.Major >= 15 && from.Minor != 0)
            {
                originalFrom = from;
                from = new Version(from.Major, 0);
                interval = interval with { From = IntervalBoundary.Inclusive(from) };
            }
        }

        IEnumerable<Version> result = KnownVersions().Intersect(interval);

        if (originalFrom != null)
        {
            var set = new HashSet<Version>(result);
            if (from != null && set.Contains(from))
                set.Add(originalFrom);
            result = set.Where(version => version >= originalFrom).OrderBy(version => version);
        }

        return result;
    }
}
