using System;
using System.Collections.Generic;
using System.Linq;
using Talrono.FX.Math;
using Talrono.FX.Math.Intervals;

static partial class WindowsVersions
{
    /// <summary>
    /// The known releases, oldest first. EnumerateVersions relies on this order.
    /// </summary>
    static IEnumerable<Version> EnumerateReleases()
    {
        yield return Release50();
        yield return Release60();
        yield return Release70();
        yield return Release71();
        yield return Release80();
        yield return Release90();
        yield return Release100();
        yield return Release110();
        yield return Release120();
        yield return Release140();
        yield return Release150();
        yield return Release160();
        yield return Release170();
        yield return Release180();
    }

    /// <summary>
    /// With no preferred version, yields the releases at or above minVersion, newest first.
    /// Otherwise it yields the releases at or above the preferred one in ascending order, then the
    /// older ones down to minVersion, descending.
    /// </summary>
    static IEnumerable<Version> EnumerateVersions(Version? preferredVersion, Version? minVersion)
    {
        if (preferredVersion == null)
        {
            foreach (var i in EnumerateReleases().Intersect(ValueInterval.Inclusive<Version>(minVersion, null)).Reverse())
                yield return i;
        }
        else
        {
            preferredVersion = Normalize(preferredVersion);
            // With no minimum, nothing older than the preferred version is yielded.
            if (minVersion == null)
                minVersion = preferredVersion;

            foreach (var i in EnumerateReleases().Intersect(ValueInterval.Inclusive<Version>(MathEx.Max(preferredVersion, minVersion), null)))
                yield return i;

            foreach (var i in EnumerateReleases().Intersect(ValueInterval.Inclusive<Version>(minVersion, preferredVersion)).Reverse())
            {
                // The preferred version was already yielded by the first loop.
                if (i >= preferredVersion)
                    continue;
                yield return i;
            }
        }
    }

    static partial class YearTables
    {
        /// <summary>
        /// Files the version under its year and the year under its version.
        /// </summary>
        static void Add(Version version, int year)
        {
            YearByVersion.Add(version, year);
            VersionByYear.Add(year, version);
        }
    }
}
