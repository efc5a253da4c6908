using System;
using System.Collections.Generic;

static partial class FrameworkVersions
{
    /// <summary>
    /// Yields versions in ascending order, oldest first; callers that intersect with ranges rely on
    /// this set containing every known release.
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
}
