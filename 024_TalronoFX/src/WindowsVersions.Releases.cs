using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The parts of <see cref="WindowsVersions"/> that its file calls and does not hold: the walk over
/// the known releases and the filling of the year tables.
/// </summary>
static partial class WindowsVersions
{
    /// <summary>
    /// The known releases inside [from, to] in ascending order; a null bound is open.
    /// </summary>
    static IEnumerable<Version> EnumerateVersions(Version? from, Version? to)
    {
        foreach (var version in YearTables.YearByVersion.Keys.OrderBy(v => v))
        {
            if (from != null && version < from)
                continue;
            if (to != null && version > to)
                break;
            yield return version;
        }
    }

    static partial class YearTables
    {
        /// <summary>
        /// Pairs a release with its year in both tables; the releases are added in ascending order.
        /// </summary>
        static void Add(Version version, int year)
        {
            YearByVersion.Add(version, year);
            VersionByYear.Add(year, version);
        }
    }
}
