/*
 * Maps product versions to release years and back through two dictionaries filled once from
 * thirteen cached Version objects, normalizing versions before lookup so extra components still
 * match. It also decides whether a version leaves its lower parts open, turns an inclusive upper
 * bound into an exclusive one that covers that open range, and builds display names. It can also
 * search a version range for the first version that satisfies a callback.
 */
using Talrono.FX;
using Talrono.FX.Math.Intervals;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

static partial class KnownVersions
{
    /// <summary>
    /// Each field is created on first call of the matching GetVersion method and reused afterwards.
    /// </summary>
    static Version? m_Version5;
    static Version? m_Version6;
    static Version? m_Version7;
    static Version? m_Version71;
    static Version? m_Version8;
    static Version? m_Version9;
    static Version? m_Version10;
    static Version? m_Version11;
    static Version? m_Version12;
    static Version? m_Version14;
    static Version? m_Version15;
    static Version? m_Version16;
    static Version? m_Version17;

    /// <summary>
    /// Gets an integer value for the specified <see cref="Version"/>.
    /// </summary>
    /// <param name="version">The <see cref="Version"/> object.</param>
    /// <returns>An integer.</returns>
    public static int ToYear(Version? version)
    {
        ExceptionPolyfills.ThrowIfNull(version);

        // Throws when the normalized version has no year; 13.0, for example, never appears among
        // the registered versions.
        if (TryToYear(version) is not { } value)
            throw new InvalidCastException(String.Format(StringTable2.GetString(1680957021), version));

        return value;
    }

    /// <summary>
    /// Gets an integer value for the specified <see cref="Version"/>.
    /// </summary>
    /// <param name="version">The <see cref="Version"/> object.</param>
    /// <returns>An integer or null if no associated integer value is found.</returns>
    public static int? TryToYear(Version? version)
    {
        return TryGetYear(version, out var value) ?
            value : default(int?);
    }

    /// <summary>
    /// Gets an integer value for the specified <see cref="Version"/>.
    /// </summary>
    /// <param name="version">The <see cref="Version"/> object.</param>
    /// <param name="value">The resulting integer.</param>
    /// <returns>True if the corresponding integer value is found; otherwise, false.</returns>
    public static bool TryGetYear(Version? version, out int value)
    {
        if (version is null)
        {
            value = 0;
            return false;
        }

        // Normalization drops parts the table does not key on: 16.4.1 becomes 16.0 and 8.0.50727
        // becomes 8.0, so they find 2019 and 2005.
        return VersionTables.YearByVersion.TryGetValue(NormalizeVersion(version), out value);
    }

    /// <summary>
    /// Gets a <see cref="Version"/> for the specified integer.
    /// </summary>
    /// <param name="value">The integer value.</param>
    /// <returns>The corresponding <see cref="Version"/> object.</returns>
    public static Version FromYear(int value)
    {
        // Throws for a year with no registered version, such as 2000.
        return
            FindVersion(value) ??
            throw new InvalidCastException(String.Format(StringTable2.GetString(1680955783), value));
    }

    /// <summary>
    /// Gets a <see cref="Version"/> for the specified integer.
    /// </summary>
    /// <param name="value">The integer value.</param>
    /// <returns>The corresponding <see cref="Version"/> object or null if no associated <see cref="Version"/> is found.</returns>
    public static Version? FindVersion(int value)
    {
        return TryFindVersion(value, out var version) ?
            version :
            null;
    }

    /// <summary>
    /// Gets a <see cref="Version"/> for the specified integer.
    /// </summary>
    /// <param name="value">The integer value.</param>
    /// <param name="version">The resulting <see cref="Version"/> object.</param>
    /// <returns>True if the corresponding <see cref="Version"/> is found; otherwise, false.</returns>
    public static bool TryFindVersion(int value, [NotNullWhen(true)] out Version? version)
    {
        return VersionTables.VersionByYear.TryGetValue(value, out version);
    }

    [return: NotNullIfNotNull("version")]
    public static Version? NormalizeVersion(Version? version)
    {
        if (version is null)
            return null;

        var major = version.Major;
        var minor = version.Minor;
        var build = version.Build;

        // From major 15 on, only the major number counts, so 15.9 and 15.0.1 both become 15.0.
        // Below 15, build and revision are dropped and major.minor is kept: 7.1.3088 becomes 7.1.
        if (major >= 15 && (minor != 0 || build != -1))
        {
            return new(major, 0);
        }

        if (build != -1)
        {
            return new(major, minor);
        }

        // Already two-part, or 15 and later with minor 0 and no build, so the same instance comes
        // back.
        return version;
    }

    /// <summary>
    /// Null and two-part versions count as open, except that from 15 on a nonzero minor makes the
    /// version specific: 14.0 and 15.0 are open, while 15.2 and 14.0.1 are not.
    /// </summary>
    public static bool IsWildcard([NotNullWhen(false)] Version? version)
    {
        if (version is null)
            return true;
        if (version.Build != -1)
            return false;
        if (version.Major >= 15 && (version.Minor != 0 || version.Build != -1))
            return false;
        return true;
    }

    [return: NotNullIfNotNull("version")]
    public static string? GetDisplayName(Version? version)
    {
        if (version is null)
            return null;

        var major = version.Major;
        var minor = version.Minor;

        // Versions 5, 7.0 and 7.1 use fixed names from the string table, 6 shows as major.minor,
        // registered versions show their year (16.4 normalizes to 16.0 and shows 2019), and
        // anything else falls back to Version.ToString.
        if (major == 5)
            return StringTable2.GetString(1680955841);

        if (major == 6)
            return version.ToString(2);

        if (major == 7 && minor == 0)
            return StringTable2.GetString(1680939951);

        if (major == 7 && minor == 1)
            return StringTable2.GetString(1680955848);

        if (TryGetYear(version, out int v))
            return v.ToString();

        return version.ToString();
    }

    internal static ValueInterval<Version> ExtendUpperBound(in ValueInterval<Version> ivl)
    {
        // Only an inclusive upper bound changes; it becomes the exclusive start of the next range
        // it stands for.
        if (ivl.To.Kind == IntervalBoundaryKind.Inclusive)
        {
            var v = ivl.To.Value;

            // From 15 on, an open 16.0 becomes below 17.0, and a two-part 16.4 becomes below 16.5.
            if (v.Major >= 15)
            {
                if (IsWildcard(v))
                {
                    var r = ivl;
                    r.To = IntervalBoundary.Exclusive(new Version(v.Major + 1, 0));
                    return r;
                }
                else if (v.Minor != 0 && v.Build == -1)
                {
                    var r = ivl;
                    r.To = IntervalBoundary.Exclusive(new Version(v.Major, v.Minor + 1));
                    return r;
                }
            }
            else
            {
                // Below 15, an open 14.0 becomes below 14.1, and a three-part 8.0.50727 becomes
                // below 8.0.50728.
                if (IsWildcard(v))
                {
                    var r = ivl;
                    r.To = IntervalBoundary.Exclusive(new Version(v.Major, v.Minor + 1));
                    return r;
                }
                else if (v.Revision == -1)
                {
                    var r = ivl;
                    r.To = IntervalBoundary.Exclusive(new Version(v.Major, v.Minor, v.Build + 1));
                    return r;
                }
            }
        }

        // Other bound kinds come back unchanged, as do four-part versions below 15 and versions
        // from 15 on that carry a build.
        return ivl;
    }

    public static Version? FirstVersionWithValue<TResult>(
        Version start,
        Version end,
        Func<Version, Optional<TResult>> condition,
        out TResult? result)
    {
        ExceptionPolyfills.ThrowIfNull(condition);

        // The condition is evaluated lazily in the order of EnumerateVersions and stops at the
        // first result that has a value; if none has one, the default tuple makes the returned
        // version null.
        var p = EnumerateVersions(start, end)
            .Select(x => (Version: x, Result: condition(x)))
            .FirstOrDefault(x => x.Result.HasValue);

        result = p.Result.GetValueOrDefault();

        return p.Version;
    }

    public static Version? FirstVersionMatching(Version start, Version end, Func<Version, bool> condition)
    {
        ExceptionPolyfills.ThrowIfNull(condition);
        // Returns null when no version in the enumerated range matches.
        return EnumerateVersions(start, end).FirstOrDefault(condition);
    }

    public static Version GetVersion5() => m_Version5 ??= new Version(5, 0);
    public static Version GetVersion6() => m_Version6 ??= new Version(6, 0);
    public static Version GetVersion7() => m_Version7 ??= new Version(7, 0);
    public static Version GetVersion71() => m_Version71 ??= new Version(7, 1);
    public static Version GetVersion8() => m_Version8 ??= new Version(8, 0);
    public static Version GetVersion9() => m_Version9 ??= new Version(9, 0);
    public static Version GetVersion10() => m_Version10 ??= new Version(10, 0);
    public static Version GetVersion11() => m_Version11 ??= new Version(11, 0);
    public static Version GetVersion12() => m_Version12 ??= new Version(12, 0);
    public static Version GetVersion14() => m_Version14 ??= new Version(14, 0);
    public static Version GetVersion15() => m_Version15 ??= new Version(15, 0);
    public static Version GetVersion16() => m_Version16 ??= new Version(16, 0);
    public static Version GetVersion17() => m_Version17 ??= new Version(17, 0);

    /// <summary>
    /// Minimum and maximum follow the first and last registered versions, 5.0 and 17.0.
    /// </summary>
    public static Version GetMinimumVersion() => GetVersion5();
    public static Version GetMaximumVersion() => GetVersion17();

    private static partial class VersionTables
    {
        public static readonly Dictionary<Version, int> YearByVersion;
        public static readonly Dictionary<int, Version> VersionByYear;

        static VersionTables()
        {
            // Capacity 13 matches the thirteen Register calls below.
            YearByVersion = new Dictionary<Version, int>(13);
            VersionByYear = new Dictionary<int, Version>(13);

            Register(GetVersion5(), 1997);
            Register(GetVersion6(), 1998);
            Register(GetVersion7(), 2002);
            Register(GetVersion71(), 2003);
            Register(GetVersion8(), 2005);
            Register(GetVersion9(), 2008);
            Register(GetVersion10(), 2010);
            Register(GetVersion11(), 2012);
            Register(GetVersion12(), 2013);
            Register(GetVersion14(), 2015);
            Register(GetVersion15(), 2017);
            Register(GetVersion16(), 2019);
            Register(GetVersion17(), 2022);
        }
    }
}
