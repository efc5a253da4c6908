/*
 * Maps versions to release years and back through two tables built from the same fourteen pairs.
 * Lookups first normalize a version to the form used as a table key, so a detailed version finds
 * its release. The same generic-versus-detailed rule drives display names and the widening of
 * inclusive upper bounds. From major 15 on, only the major part identifies a release. Below that,
 * major and minor do.
 */
using Talrono.FX;
using Talrono.FX.Math.Intervals;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

static partial class WindowsVersions
{
    /// <summary>
    /// Each Release method creates its version on first call and caches it in one of these fields.
    /// </summary>
    static Version? m_Release50;
    static Version? m_Release60;
    static Version? m_Release70;
    static Version? m_Release71;
    static Version? m_Release80;
    static Version? m_Release90;
    static Version? m_Release100;
    static Version? m_Release110;
    static Version? m_Release120;
    static Version? m_Release140;
    static Version? m_Release150;
    static Version? m_Release160;
    static Version? m_Release170;
    static Version? m_Release180;

    public static int GetYear(Version version)
    {
        // Unlike TryGetYear, this rejects null and throws InvalidCastException for versions with
        // no known year.
        ExceptionPolyfills.ThrowIfNull(version, StringTable4.GetString(-662403769));

        int? year = FindYear(version);
        if (!year.HasValue)
            throw new InvalidCastException(string.Format(StringTable4.GetString(-661656146), version));
        return year.Value;
    }

    public static int? FindYear(Version version)
    {
        if (TryGetYear(version, out int year))
            return year;
        return null;
    }

    public static bool TryGetYear(Version? version, out int year)
    {
        if (version is null)
        {
            year = 0;
            return false;
        }
        // Version compares by value, so a normalized version matches its table key: 16.4 becomes
        // 16.0, giving 2019, and 14.0.25 becomes 14.0, giving 2015.
        return YearTables.YearByVersion.TryGetValue(Normalize(version), out year);
    }

    public static Version GetVersion(int year)
    {
        var version = FindVersion(year);
        if (version is null)
            throw new InvalidCastException(string.Format(StringTable4.GetString(-661655968), year));
        return version;
    }

    public static Version? FindVersion(int year)
    {
        if (TryGetVersion(year, out var version))
            return version;
        return null;
    }

    /// <summary>
    /// Only the fourteen years listed in YearTables succeed; for example, 2016 yields false.
    /// </summary>
    public static bool TryGetVersion(int year, [NotNullWhen(true)] out Version? version) =>
        YearTables.VersionByYear.TryGetValue(year, out version);

    [return: NotNullIfNotNull("version")]
    public static Version? Normalize(Version? version)
    {
        if (version is null)
            return null;

        int major = version.Major;
        int minor = version.Minor;
        int build = version.Build;

        // From major 15, any minor or build is dropped: 16.4 and 16.0.1 both become 16.0.
        if (major >= 15)
        {
            if (minor != 0 || build != -1)
                return new Version(major, 0);
        }

        // Below 15, only build and revision are dropped: 14.0.2 becomes 14.0. A version already in
        // key form is returned as is.
        if (build != -1)
            return new Version(major, minor);

        return version;
    }

    public static bool IsGenericVersion([NotNullWhen(false)] Version? version)
    {
        if (version is null)
            return true;
        if (version.Build != -1)
            return false;
        // Generic means already in key form: 16.0 and 14.3 are generic, while 16.4 and 14.0.2 are
        // not. A null version counts as generic.
        if (version.Major >= 15)
        {
            if (version.Minor != 0 || version.Build != -1)
                return false;
        }
        return true;
    }

    [return: NotNullIfNotNull("version")]
    public static string? ToDisplayName(Version? version)
    {
        if (version is null)
            return null;

        int major = version.Major;
        int minor = version.Minor;

        // Majors 5, 7.0 and 7.1 get fixed strings and major 6 prints two parts. Other known
        // releases show their year, so 16.4 gives "2019", and unknown versions print in full.
        if (major == 5)
            return StringTable4.GetString(-661656006);
        if (major == 6)
            return version.ToString(2);
        if (major == 7 && minor == 0)
            return StringTable4.GetString(-662158638);
        if (major == 7 && minor == 1)
            return StringTable4.GetString(-661656015);

        if (TryGetYear(version, out int year))
            return year.ToString();

        return version.ToString();
    }

    internal static ValueInterval<Version> ExpandUpperBound(in ValueInterval<Version> interval)
    {
        // Only an inclusive upper bound is widened, into an exclusive one that still covers every
        // detailed version of the bound's release.
        if (interval.To.Kind == IntervalBoundaryKind.Inclusive)
        {
            var to = interval.To.Value;
            if (to.Major >= 15)
            {
                if (IsGenericVersion(to))
                    return interval with { To = IntervalBoundary.Exclusive(new Version(to.Major + 1, 0)) };
                if (to.Minor != 0 && to.Build == -1)
                    return interval with { To = IntervalBoundary.Exclusive(new Version(to.Major, to.Minor + 1)) };
            }
            else
            {
                if (IsGenericVersion(to))
                    return interval with { To = IntervalBoundary.Exclusive(new Version(to.Major, to.Minor + 1)) };
                if (to.Revision == -1)
                    return interval with { To = IntervalBoundary.Exclusive(new Version(to.Major, to.Minor, to.Build + 1)) };
            }
        }
        return interval;
    }

    public static Version? SelectFirst<TResult>(
        Version? from,
        Version? to,
        Func<Version, Optional<TResult>> selector,
        out TResult? result)
    {
        ExceptionPolyfills.ThrowIfNull(selector, StringTable4.GetString(-661652293));

        // The selector runs in enumeration order and stops at the first version whose result has a
        // value. With no match, the default tuple yields a null version.
        var match = EnumerateVersions(from, to)
            .Select(version => (Version: version, Result: selector(version)))
            .FirstOrDefault(x => x.Result.HasValue);

        result = match.Result.GetValueOrDefault();
        return match.Version;
    }

    public static Version? FirstVersionWhere(Version? from, Version? to, Func<Version, bool> predicate)
    {
        ExceptionPolyfills.ThrowIfNull(predicate, StringTable4.GetString(-661652300));
        // Returns null when no enumerated version satisfies the predicate.
        return EnumerateVersions(from, to).FirstOrDefault(predicate);
    }

    public static Version Release50() => m_Release50 ??= new Version(5, 0);

    public static Version Release60() => m_Release60 ??= new Version(6, 0);

    public static Version Release70() => m_Release70 ??= new Version(7, 0);

    public static Version Release71() => m_Release71 ??= new Version(7, 1);

    public static Version Release80() => m_Release80 ??= new Version(8, 0);

    public static Version Release90() => m_Release90 ??= new Version(9, 0);

    public static Version Release100() => m_Release100 ??= new Version(10, 0);

    public static Version Release110() => m_Release110 ??= new Version(11, 0);

    public static Version Release120() => m_Release120 ??= new Version(12, 0);

    public static Version Release140() => m_Release140 ??= new Version(14, 0);

    public static Version Release150() => m_Release150 ??= new Version(15, 0);

    public static Version Release160() => m_Release160 ??= new Version(16, 0);

    public static Version Release170() => m_Release170 ??= new Version(17, 0);

    public static Version Release180() => m_Release180 ??= new Version(18, 0);

    /// <summary>
    /// The first and latest releases are the lowest and highest versions in the year tables.
    /// </summary>
    public static Version FirstRelease() => Release50();

    public static Version LatestRelease() => Release180();

    static partial class YearTables
    {
        /// <summary>
        /// Both dictionaries are filled once, in the static constructor, and hold exactly one entry
        /// per release, so each year maps back to a normalized version.
        /// </summary>
        public static readonly Dictionary<Version, int> YearByVersion = new Dictionary<Version, int>(14);
        public static readonly Dictionary<int, Version> VersionByYear = new Dictionary<int, Version>(14);

        static YearTables()
        {
            Add(Release50(), 1997);
            Add(Release60(), 1998);
            Add(Release70(), 2002);
            Add(Release71(), 2003);
            Add(Release80(), 2005);
            Add(Release90(), 2008);
            Add(Release100(), 2010);
            Add(Release110(), 2012);
            Add(Release120(), 2013);
            Add(Release140(), 2015);
            Add(Release150(), 2017);
            Add(Release160(), 2019);
            Add(Release170(), 2022);
            Add(Release180(), 2026);
        }
    }
}
