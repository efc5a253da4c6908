/*
 * Version utilities. Normalize reduces a version to major.minor with a few fixed remappings, and
 * IsNormalized tells when no reduction is needed. FormatVersion renders a version, adding a suffix
 * letter for one particular name. The interval helpers widen inclusive upper bounds and turn a
 * single version into a range. Shared Version constants are created on first access and cached in
 * static fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Talrono.FX.Math.Intervals;

static class VersionHelpers
{
    [return: NotNullIfNotNull("version")]
    public static Version? Normalize(Version? version)
    {
        // Null, major 10 or above, 5.1 or 5.2, and versions without a build part come back
        // unchanged; past this check the version is non-null.
        if (IsNormalized(version))
            return version;

        int major = version.Major;
        int minor = version.Minor;
        int build = version.Build;
        int revision = version.Revision;

        switch (major)
        {
            case 5 when minor is 1 or 2:
                return version;

            case 6:
                switch (minor)
                {
                    // For example, 6.0.6001.18000 or a higher revision maps to 6.1, while
                    // 6.0.6001.17999 falls through to 6.0.
                    case 0 when build == 6001 && revision >= 18000:
                        return V6_1;
                    // A 6.1 version with build 7600 or more becomes 7.0, and one with build 6000
                    // or less becomes 6.0. Builds from 6001 to 7599 fall through and stay 6.1.
                    case 1 when build >= 7600:
                        return V7_0;
                    case 1 when build <= 6000:
                        return V6_0;
                    case 2:
                        return V8_0;
                    case 3:
                        return V8_1;
                }
                break;

            case 8 when minor == 100:
                return V8_1;
        }

        return new Version(major, minor);
    }

    public static bool IsNormalized([NotNullWhen(false)] Version? version)
    {
        if (version is null)
            return true;

        int major = version.Major;
        if (major >= 10)
            return true;

        if (major == 5 && version.Minor is 1 or 2)
            return true;

        // Below major 10, apart from 5.1 and 5.2, a version counts as normalized only when it has
        // no build part.
        return version.Build == -1;
    }

    [return: NotNullIfNotNull("version")]
    public static string? FormatVersion(string? name, Version? version)
    {
        if (version is null)
            return null;

        // A suffix letter is added only for a normalized version with this name: 7.1 and above get
        // 'A', and lower versions get 'a'.
        if (IsNormalized(version) && name == StringTable4.GetString(-661657876))
        {
            char suffix = version >= V7_1 ? 'A' : 'a';
            return string.Format(StringTable4.GetString(-661659923), version, suffix);
        }

        return version.ToString();
    }

    internal static ValueInterval<Version> NormalizeUpperBound(in ValueInterval<Version> interval)
    {
        // An inclusive bound with no revision becomes the exclusive bound just past it, so every
        // finer version is still covered. An inclusive 3.2.5 becomes below 3.2.6, and an inclusive
        // 3.2 becomes below 3.3.
        if (interval.To.Kind == IntervalBoundaryKind.Inclusive)
        {
            var version = interval.To.Value;
            if (version.Revision == -1)
            {
                if (version.Build != -1)
                    return interval with { To = IntervalBoundary.Exclusive(new Version(version.Major, version.Minor, version.Build + 1)) };
                return interval with { To = IntervalBoundary.Exclusive(new Version(version.Major, version.Minor + 1)) };
            }
        }
        return interval;
    }

    internal static ValueInterval<Version> GetVersionRange(Version version)
    {
        // Versions from major 10 upward span to the next minor (10.0 gives 10.0 to 10.1); lower
        // ones span to the next major (6.2 gives 6.2 to 7.0).
        if (version.Major >= 10)
            return new ValueInterval<Version>(version, new Version(version.Major, version.Minor + 1));
        else
            return new ValueInterval<Version>(version, new Version(version.Major + 1, 0));
    }

    static Version? s_V3_0;
    static Version? s_V4_0;
    static Version? s_V5_0;
    static Version? s_V5_1_2600_2180;
    static Version? s_V5_2_3790_0;
    static Version? s_V5_2_3790_1830;
    static Version? s_V5_2_3790_2075;
    static Version? s_V6_0;
    static Version? s_V6_1;
    static Version? s_V7_0;
    static Version? s_V7_1;
    static Version? s_V8_0;
    static Version? s_V8_1;
    static Version? s_V10_0;

    public static Version V3_0 => s_V3_0 ??= new Version(3, 0);
    public static Version V4_0 => s_V4_0 ??= new Version(4, 0);
    public static Version V5_0 => s_V5_0 ??= new Version(5, 0);
    public static Version V5_1_2600_2180 => s_V5_1_2600_2180 ??= new Version(5, 1, 2600, 2180);
    public static Version V5_2_3790_0 => s_V5_2_3790_0 ??= new Version(5, 2, 3790, 0);
    public static Version V5_2_3790_1830 => s_V5_2_3790_1830 ??= new Version(5, 2, 3790, 1830);
    public static Version V5_2_3790_2075 => s_V5_2_3790_2075 ??= new Version(5, 2, 3790, 2075);
    public static Version V6_0 => s_V6_0 ??= new Version(6, 0);
    public static Version V6_1 => s_V6_1 ??= new Version(6, 1);
    public static Version V7_0 => s_V7_0 ??= new Version(7, 0);
    public static Version V7_1 => s_V7_1 ??= new Version(7, 1);
    public static Version V8_0 => s_V8_0 ??= new Version(8, 0);
    public static Version V8_1 => s_V8_1 ??= new Version(8, 1);
    public static Version V10_0 => s_V10_0 ??= new Version(10, 0);

    /// <summary>
    /// Min and Max alias the 3.0 and 10.0 constants.
    /// </summary>
    public static Version Min => V3_0;
    public static Version Max => V10_0;
}
