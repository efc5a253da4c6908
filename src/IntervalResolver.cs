/*
 * Turns a version interval into the matching versioned items, which are looked up only on Windows.
 * Other platforms and empty intervals yield an empty sequence.
 */
using Talrono.FX.Math.Intervals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

static partial class IntervalResolver
{
    public static IEnumerable<VersionedItem> Resolve(
        ValueInterval<Version?> interval, SelectionFlags level)
    {
        if (interval.IsEmpty)
            return Array.Empty<VersionedItem>();

        var result = GetIntervalsForWindows((Interval<Version?>)interval, level);

        // Without AnyVersion the items are reordered newest first; with it, the resolver's own
        // order is kept.
        if ((level & SelectionFlags.AnyVersion) == 0)
        {
            // Sort the result in the descending order to go from the latest version to the oldest one.
            result = result.OrderByDescending(i => i.Version);
        }

        return result;
    }

    static IEnumerable<VersionedItem> GetIntervalsForWindows(
        Interval<Version?> selectedVersions,
        SelectionFlags level)
    {
        // This check means the binding lookup runs on Windows only.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            return Array.Empty<VersionedItem>();

        return BindingHelpers.BindingResolver.Resolve(selectedVersions, level);
    }
}
