/*
 * Finds installed version sources whose versions fall within a requested interval and returns
 * them, sorted unless the caller asks otherwise. EnumerateAll expands the interval and hands it to
 * QueryCandidates. QueryCandidates builds the raw query and merges candidates whose group keys the
 * path comparer treats as equal into one source per group. EnumerateAll then chains ordering keys
 * chosen by the flags. GetFlagsRank and GetEditionOrder turn path sets and names into numeric
 * ranks, and Combine collapses a group of sources into a single one.
 */
using Talrono.FX.IO;
using Talrono.FX.Math.Intervals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

static partial class InstallationQuery
{
    /// <summary>
    /// Enumerates all version sources compatible with the specified version interval.
    /// </summary>
    /// <returns></returns>
    public static IEnumerable<IVersionSource> EnumerateAll(ValueInterval<Version> v, BitFlags2 flags)
    {
        // An empty interval returns an empty array at once, without building any query.
        if (v.IsEmpty)
            return Array.Empty<IVersionSource>();

        // Expand takes the interval by reference, so v may be changed by the call; its result is
        // cast to the general interval type that the query expects.
        var result = QueryCandidates((Interval<Version>)WindowsVersions.Expand(ref v), flags);

        // Without Unordered, results sort by OrderByKey ascending, then by VersionKey descending,
        // so higher versions come first among equal keys.
        if ((flags & BitFlags2.Unordered) == 0)
        {
            var ordered =
                result
                    .OrderBy(OrderByKey)
                    .ThenByDescending(VersionKey);

            // The secondary key applies only when AnyEdition is clear, so with that flag set it
            // plays no part in the order.
            if ((flags & BitFlags2.AnyEdition) == 0)
                ordered = ordered.ThenBy(SecondaryKey);

            result =
                ordered
                    .ThenBy(TertiaryKey)
                    .ThenByDescending(QuaternaryVersion);
        }

        return result;
    }

    static IEnumerable<IVersionSource> QueryCandidates(Interval<Version> v, BitFlags2 flags)
    {
        // Candidates whose keys the file system path comparer treats as equal land in one group,
        // and SelectGroup reduces each group to a single source.
        return
            BuildQuery(v, flags)
            .GroupBy(GroupKey, FileSystem.PathEquivalenceComparer)
            .Select(SelectGroup);
    }

    internal static int GetFlagsRank(PathSet pathSet)
    {
        // Primary is checked first, so a set holding both Primary and Secondary ranks -1.
        // Secondary alone ranks 1, and neither ranks 0.
        if ((pathSet & PathSet.Primary) != 0)
            return -1;

        if ((pathSet & PathSet.Secondary) != 0)
            return 1;

        return 0;
    }

    internal static int GetEditionOrder(VersionCandidate candidate)
    {
        string? name = candidate.Name;

        if (name == StringTable4.GetString(-661654477))
            return 1;
        if (name == StringTable4.GetString(-661654358))
            return 2;
        if (name == StringTable4.GetString(-661654185))
            return 3;
        if (name == StringTable4.GetString(-661654080))
            return 4;
        if (name == StringTable4.GetString(-661653938))
            return 5;
        if (name == StringTable4.GetString(-661654006))
            return 6;
        if (name == StringTable4.GetString(-661653964))
            return 7;

        // A name matching none of the seven table strings, including null, sorts after all of
        // them.
        return int.MaxValue;
    }

    internal static IVersionSource Combine(string name, IEnumerable<IVersionSource> sources)
    {
        var list = sources.ToList();
        // A single source is returned as it is. Any other count, including zero, is wrapped in a
        // PrioritizedSourceGroup built from the list in the order given.
        if (list.Count == 1)
            return list[0];

        return new PrioritizedSourceGroup(list);
    }

    static class RegistryProbe
    {
        public static class NativeSetup
        {
            internal static class SetupNativeMethods
            {
                /// <summary>
                /// Native entry point that hands back a setup configuration object through the out
                /// parameter and returns an int result code.
                /// </summary>
                [DllImport("Microsoft.VisualStudio.Setup.Configuration.Native.dll", EntryPoint = "GetSetupConfiguration", ExactSpelling = true)]
                public static extern int GetSetupConfiguration([MarshalAs(UnmanagedType.Interface)] out ISetupConfiguration configuration, nint reserved);
            }
        }
    }

    static partial class DefaultHolder
    {
        static readonly string defaultValue = GetDefaultValue();
    }
}
