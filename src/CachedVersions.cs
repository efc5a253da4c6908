/*
 * Hands out shared Version objects for 1.0, 2.0, 3.0, 3.1 and 4.0, each built on its first request
 * and reused afterwards. It lists them in ascending order, with the first and last as minimum and
 * maximum, and turns a version into a display label.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

internal static class CachedVersions
{
    static Version? version10;
    static Version? version20;
    static Version? version30;
    static Version? version31;
    static Version? version40;

    public static Version GetVersion10() => version10 ??= new(1, 0);

    public static Version GetVersion20() => version20 ??= new(2, 0);

    public static Version GetVersion30() => version30 ??= new(3, 0);

    public static Version GetVersion31() => version31 ??= new(3, 1);

    public static Version GetVersion40() => version40 ??= new(4, 0);

    public static IEnumerable<Version> GetAllVersions()
    {
        yield return GetVersion10();
        yield return GetVersion20();
        yield return GetVersion30();
        yield return GetVersion31();
        yield return GetVersion40();
    }

    public static Version GetMinimumVersion() => GetVersion10();
    public static Version GetMaximumVersion() => GetVersion40();

    [return: NotNullIfNotNull(nameof(version))]
    public static string? FormatVersionLabel(Version? version)
    {
        if (version is null)
            return null;

        // Version's == compares by value, so any 1.0 instance matches here, but 1.0.0 does not,
        // because its build is 0 rather than unset.
        if (version == GetVersion10())
            return "version-1.0-label";

        return version.ToString();
    }
}
