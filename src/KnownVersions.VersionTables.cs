using System;

static partial class KnownVersions
{
    private static partial class VersionTables
    {
        /// <summary>
        /// Files the version under its year and the year under its version.
        /// </summary>
        static void Register(Version version, int year)
        {
            YearByVersion.Add(version, year);
            VersionByYear.Add(year, version);
        }
    }
}
