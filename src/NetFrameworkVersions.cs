using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Talrono.FX.Math.Intervals;

internal static class NetFrameworkVersions
{
    static readonly Version Version10 = new(1, 0);
    static readonly Version Version20 = new(2, 0);
    static readonly Version Version35 = new(3, 5);
    static readonly Version Version39 = new(3, 9);

    /// <summary>
    /// .NET Framework 1.0.
    /// </summary>
    public static Version GetVersion10() => Version10;

    /// <summary>
    /// .NET Framework 2.0.
    /// </summary>
    public static Version GetVersion20() => Version20;

    /// <summary>
    /// .NET Framework 3.5.
    /// </summary>
    public static Version GetVersion35() => Version35;

    /// <summary>
    /// Version 3.9.
    /// </summary>
    public static Version GetVersion39() => Version39;

    public static IEnumerable<Version> GetAllKnownVersions()
    {
        yield return GetVersion10();
        yield return GetVersion20();
        yield return GetVersion35();
        yield return GetVersion39();
    }

    public static Version GetMinimumVersion() => GetVersion10();
    public static Version GetMaximumVersion() => GetVersion39();

    [return: NotNullIfNotNull(nameof(version))]
    public static Version? TruncateVersion(Version? version)
    {
        if (IsMajorMinorOnly(version))
            return version;

        return new Version(version.Major, version.Minor);
    }

    public static bool IsMajorMinorOnly([NotNullWhen(false)] Version? version)
    {
        if (version is null)
            return true;

        // A missing build is enough; the revision cannot be set without a build.
        if (version.Build == -1)
            return true;

        return false;
    }

    [return: NotNullIfNotNull(nameof(version))]
    public static string? FormatVersion(Version? version) => version is not null ? version.ToString() : null;

    /// <summary>
    /// Expands the numeric interval to be inclusive of all versions whose prefix matches the upper boundary of the interval.
    /// </summary>
    /// <param name="interval">The version interval.</param>
    internal static ValueInterval<Version> ExpandUpper(in ValueInterval<Version> interval)
    {
        // Expands [a, b] to [a, c).
        // Expands (a, b] to (a, c).

        // Preserves the lower bound and expands the upper bound.
        // Touches only version intervals with the upper boundary specified.

        if (interval.To.Kind == IntervalBoundaryKind.Inclusive)
        {
            // Only an inclusive upper bound is widened; exclusive and infinite bounds are returned
            // unchanged.
            Version value = interval.To.Value;

            if (IsMajorMinorOnly(value))
            {
                // [1.0, 3.5] becomes [1.0, 3.6), so 3.5.x versions are included.
                return interval with { To = IntervalBoundary.Exclusive(new Version(value.Major, value.Minor + 1)) };
            }
            else
            {
                // [1.0, 3.5.2] becomes [1.0, 3.5.3); a bound with a revision stays as it is.
                if (value.Revision == -1)
                    return interval with { To = IntervalBoundary.Exclusive(new Version(value.Major, value.Minor, value.Build + 1)) };
            }
        }

        return interval;
    }
}
