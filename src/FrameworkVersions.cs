/*
 * Provides known .NET Framework version constants, each created on first request and cached in a
 * static field. It also offers a heuristic for legacy-looking version numbers and null-tolerant
 * formatting. EnumerateVersions yields the seventeen constants in ascending order, and the oldest
 * and latest accessors return its first and last entries.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;

internal static partial class FrameworkVersions
{
    /// <summary>
    /// Backing caches for the getters below; a race between threads may build more than one
    /// instance, all with equal value.
    /// </summary>
    static Version? version10;
    static Version? version11;
    static Version? version20;
    static Version? version30;
    static Version? version35;
    static Version? version40;
    static Version? version45;
    static Version? version451;
    static Version? version452;
    static Version? version46;
    static Version? version461;
    static Version? version462;
    static Version? version47;
    static Version? version471;
    static Version? version472;
    static Version? version48;
    static Version? version481;

    /// <summary>
    /// Treats null and two-part versions as legacy, a set revision as not legacy, and otherwise
    /// decides by build number. Examples: 4.5 and 4.5.1 give true; 4.0.30319 gives false because
    /// its build is at least 10; 4.0.30319.42000 gives false because the revision is set. A false
    /// result guarantees a non-null argument.
    /// </summary>
    public static bool IsLegacyVersion([NotNullWhen(false)] Version? version)
    {
        if (version == null)
            return true;

        if (version.Revision != -1)
            return false;

        if (version.Build != -1)
            return version.Build < 10;
        
        return true;
    }

    [return: NotNullIfNotNull("version")]
    public static string? FormatVersion(Version? version)
    {
        // Version.ToString prints only the defined components, so 4.5.1 becomes "4.5.1" and 4.8
        // becomes "4.8".
        if (version == null)
            return null;
        return version.ToString();
    }

    public static Version GetVersion10() => version10 ??= new Version(1, 0);
    public static Version GetVersion11() => version11 ??= new Version(1, 1);
    public static Version GetVersion20() => version20 ??= new Version(2, 0);
    public static Version GetVersion30() => version30 ??= new Version(3, 0);
    public static Version GetVersion35() => version35 ??= new Version(3, 5);
    public static Version GetVersion40() => version40 ??= new Version(4, 0);
    public static Version GetVersion45() => version45 ??= new Version(4, 5);
    public static Version GetVersion451() => version451 ??= new Version(4, 5, 1);
    public static Version GetVersion452() => version452 ??= new Version(4, 5, 2);
    public static Version GetVersion46() => version46 ??= new Version(4, 6);
    public static Version GetVersion461() => version461 ??= new Version(4, 6, 1);
    public static Version GetVersion462() => version462 ??= new Version(4, 6, 2);
    public static Version GetVersion47() => version47 ??= new Version(4, 7);
    public static Version GetVersion471() => version471 ??= new Version(4, 7, 1);
    public static Version GetVersion472() => version472 ??= new Version(4, 7, 2);
    public static Version GetVersion48() => version48 ??= new Version(4, 8);
    public static Version GetVersion481() => version481 ??= new Version(4, 8, 1);

    /// <summary>
    /// Lazy iterator: each constant is created only when enumeration reaches it.
    /// </summary>
    public static IEnumerable<Version> EnumerateVersions()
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

    /// <summary>
    /// Oldest known version of .NET Framework.
    /// </summary>
    public static Version GetOldestVersion() => GetVersion10();

    /// <summary>
    /// Most recent known version of .NET Framework.
    /// </summary>
    public static Version GetLatestVersion() => GetVersion481();
}
