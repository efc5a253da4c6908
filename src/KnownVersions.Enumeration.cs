/*
 * Lists the versions this code knows about and orders them for a search. Without a preferred
 * version, the known versions at or above the minimum come newest first. With one, the versions
 * from the preference upward come first, then the older ones down to the minimum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrono.FX.Math;
using Talrono.FX.Math.Intervals;

static partial class KnownVersions
{
    /// <summary>
    /// Yields a fixed list in ascending order. The ordering in EnumerateVersions and its Reverse
    /// calls depend on this order being kept.
    /// </summary>
    public static IEnumerable<Version> EnumerateKnownVersions()
    {
        yield return GetVersion5();
        yield return GetVersion6();
        yield return GetVersion7();
        yield return GetVersion71();
        yield return GetVersion8();
        yield return GetVersion9();
        yield return GetVersion10();
        yield return GetVersion11();
        yield return GetVersion12();
        yield return GetVersion14();
        yield return GetVersion15();
        yield return GetVersion16();
        yield return GetVersion17();
    }

    public static IEnumerable<Version> EnumerateVersions(Version preferredVersion, Version minVersion)
    {
        // Example with known versions 5 to 17 and a minimum of 10: this yields 17, 16, 15, 14, 12,
        // 11, 10. A null minimum gives the interval no lower bound.
        if (preferredVersion == null)
        {
            // Newest first.
            foreach (var i in EnumerateKnownVersions().Intersect(ValueInterval.Inclusive<Version>(minVersion, null)).Reverse())
                yield return i;
        }
        else
        {
            preferredVersion = NormalizeVersion(preferredVersion);
            // A missing minimum becomes the preference. The second loop then covers only the
            // preference itself, which it skips, so only the preference and newer versions are
            // produced.
            if (minVersion == null)
                minVersion = preferredVersion;

            // The upward pass starts at the larger of the two bounds, so a minimum above the
            // preference still excludes lower versions. Example: preferred 10 and minimum 8 gives
            // 10, 11, 12, 14, 15, 16, 17.
            foreach (var i in EnumerateKnownVersions().Intersect(ValueInterval.Inclusive<Version>(MathEx.Max(preferredVersion, minVersion), null)))
                yield return i;

            foreach (var i in EnumerateKnownVersions().Intersect(ValueInterval.Inclusive<Version>(minVersion, preferredVersion)).Reverse())
            {
                // The preference itself was already yielded by the first loop, so it is skipped
                // here to avoid a duplicate. Continuing the example, this pass yields 9 and then
                // 8.
                if (i >= preferredVersion)
                    continue;

                yield return i;
            }
        }
    }
}
