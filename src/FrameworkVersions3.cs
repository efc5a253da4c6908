using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Known .NET Framework release versions, ordered oldest to newest, with a mapping from CLR file
/// versions to release versions.
/// </summary>
internal static class FrameworkVersions3
{
    static readonly Version Version10 = new(1, 0);
    static readonly Version Version11 = new(1, 1);
    static readonly Version Version20 = new(2, 0);
    static readonly Version Version30 = new(3, 0);
    static readonly Version Version35 = new(3, 5);
    static readonly Version Version40 = new(4, 0);
    static readonly Version Version45 = new(4, 5);
    static readonly Version Version451 = new(4, 5, 1);
    static readonly Version Version452 = new(4, 5, 2);
    static readonly Version Version46 = new(4, 6);
    static readonly Version Version461 = new(4, 6, 1);
    static readonly Version Version462 = new(4, 6, 2);
    static readonly Version Version47 = new(4, 7);
    static readonly Version Version471 = new(4, 7, 1);
    static readonly Version Version472 = new(4, 7, 2);
    static readonly Version Version48 = new(4, 8);
    static readonly Version Version481 = new(4, 8, 1);

    // See https://learn.microsoft.com/en-us/dotnet/framework/migration-guide/versions-and-dependencies

    /// <summary>
    /// .NET Framework 1.0.
    /// </summary>
    public static Version GetVersion10() => Version10;

    /// <summary>
    /// .NET Framework 1.1.
    /// </summary>
    public static Version GetVersion11() => Version11;

    /// <summary>
    /// .NET Framework 2.0.
    /// </summary>
    public static Version GetVersion20() => Version20;

    /// <summary>
    /// .NET Framework 3.0.
    /// </summary>
    public static Version GetVersion30() => Version30;

    /// <summary>
    /// .NET Framework 3.5.
    /// </summary>
    public static Version GetVersion35() => Version35;

    /// <summary>
    /// .NET Framework 4.0.
    /// </summary>
    public static Version GetVersion40() => Version40;

    /// <summary>
    /// .NET Framework 4.5.
    /// </summary>
    public static Version GetVersion45() => Version45;

    /// <summary>
    /// .NET Framework 4.5.1.
    /// </summary>
    public static Version GetVersion451() => Version451;

    /// <summary>
    /// .NET Framework 4.5.2.
    /// </summary>
    public static Version GetVersion452() => Version452;

    /// <summary>
    /// .NET Framework 4.6.
    /// </summary>
    public static Version GetVersion46() => Version46;

    /// <summary>
    /// .NET Framework 4.6.1.
    /// </summary>
    public static Version GetVersion461() => Version461;

    /// <summary>
    /// .NET Framework 4.6.2.
    /// </summary>
    public static Version GetVersion462() => Version462;

    /// <summary>
    /// .NET Framework 4.7.
    /// </summary>
    public static Version GetVersion47() => Version47;

    /// <summary>
    /// .NET Framework 4.7.1.
    /// </summary>
    public static Version GetVersion471() => Version471;

    /// <summary>
    /// .NET Framework 4.7.2.
    /// </summary>
    public static Version GetVersion472() => Version472;

    /// <summary>
    /// .NET Framework 4.8.
    /// </summary>
    public static Version GetVersion48() => Version48;

    /// <summary>
    /// .NET Framework 4.8.1.
    /// </summary>
    public static Version GetVersion481() => Version481;

    /// <summary>
    /// Yields versions in ascending order; callers may rely on the first being the minimum and the
    /// last the maximum.
    /// </summary>
    public static IEnumerable<Version> GetAllVersions()
    {
        yield return GetVersion10();
        yield return GetVersion11();
        yield return GetVersion20();
        yield return GetVersion30();
        yield return GetVersion35();
        yield return GetVersion40();
        yield return GetVersion45();
        yield return GetVersion451();
        yield return GetVersion452();
        yield return GetVersion46();
        yield return GetVersion461();
        yield return GetVersion462();
        yield return GetVersion47();
        yield return GetVersion471();
        yield return GetVersion472();
        yield return GetVersion48();
        yield return GetVersion481();
    }

    public static Version GetMinimumVersion() => GetVersion10();
    public static Version GetMaximumVersion() => GetVersion481();

    /// <summary>
    /// Gets the corresponding .NET Framework version for a given CLR version.
    /// </summary>
    /// <param name="version">The CLR version.</param>
    /// <returns>The corresponding .NET Framework version.</returns>
    [return: NotNullIfNotNull(nameof(version))]
    public static Version? NormalizeVersion(Version? version)
    {
        // Null and partial versions are returned unchanged, so past this point version is non-null
        // and has a build of at least 10 or a revision.
        if (IsPartialVersion(version))
            return version;

        int build = version.Build;

        // A build of 1 to 9 is taken as a servicing release number, for example 4.7.2 stays 4.7.2.
        if (build > 0 && build < 10)
            return new Version(version.Major, version.Minor, build);

        int major = version.Major;
        int minor = version.Minor;
        int revision = version.Revision;

        if (major == 4)
        {
            switch (minor)
            {
                case 8:
                    // Thresholds are checked from highest to lowest; reordering them would let an
                    // older release match first. For example 4.8.9032 maps to 4.8.1, while
                    // 4.8.4000 falls through to 4.8.
                    if (build >= 9032)
                        return GetVersion481();
                    break;

                case 7:
                    if (build >= 3056)
                        return GetVersion472();
                    if (build >= 2556)
                        return GetVersion471();
                    break;

                case 6:
                    if (build >= 1586)
                        return GetVersion462();
                    if (build >= 1055)
                        return GetVersion461();
                    break;

                case 0:
                    // Releases 4.0, 4.5 and 4.5.1 share build 30319, so only the revision tells
                    // them apart: 4.0.30319.17929 maps to 4.5, 4.0.30319.33440 to 4.5.1.
                    if (build == 30319)
                    {
                        // See Proposal for clarifying 4.0 releases
                        if (revision >= 33440)
                            return GetVersion451();
                        else if (revision >= 17929)
                            return GetVersion45();
                    }
                    break;
            }
        }

        // Anything unmatched keeps only major and minor, for example 4.0.30319.1 becomes 4.0.
        return new Version(major, minor);
    }

    /// <summary>
    /// Indicates whether the specified version value is null or has no revision component
    /// together with no build number of 10 or more.
    /// </summary>
    /// <param name="version">A version to check.</param>
    public static bool IsPartialVersion([NotNullWhen(false)] Version? version)
    {
        // Null counts as partial so callers can pass it through unchanged.
        if (version is null)
            return true;

        if (version.Revision == -1)
        {
            if (version.Build == -1)
                return true;

            // With no revision, a build below 10 is a release component rather than a CLR build
            // number, so 4.7.2 is partial but 4.7.3056 is not.
            if (version.Build < 10)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Represents a version string.
    /// </summary>
    /// <param name="version">A version.</param>
    /// <returns>
    /// A version string based on a given version, or <c>null</c> if the version is <c>null</c>.
    /// </returns>
    [return: NotNullIfNotNull(nameof(version))]
    public static string? FormatVersion(Version? version) => version is not null ? version.ToString() : null;
}
