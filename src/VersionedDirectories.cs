/*
 * Searches a file system source for directories whose names are versions within a range. Arguments
 * are checked first, and an empty range or pattern returns nothing. The upper bound is passed
 * through FrameworkVersions.ExpandUpper before the search iterator is built. Listing uses a
 * wildcard query cut from the shared leading part of the bounds, then parses and range-checks each
 * directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrono.FX;
using Talrono.FX.IO.Vfs;
using Talrono.FX.IO.Vfs.Kits;
using Talrono.FX.Math.Intervals;
using Talrono.FX.Memory;
using Talrono.FX.Versioning;

internal static partial class VersionedDirectories
{
    public static IEnumerable<IEntry> EnumerateMatchingItems(FileSystemSource source, SearchFilter filter)
    {
        return SearchVersionedItems(source, "*", ValueInterval.Infinite<Version>(), filter);
    }

    /// <summary>
    /// Searches for items whose names carry versions within the specified range.
    /// </summary>
    /// <param name="source">A file system source to search.</param>
    /// <param name="searchPattern">A search pattern.</param>
    /// <param name="versionRange">A version range.</param>
    /// <param name="filter">A search filter.</param>
    /// <returns>The items found.</returns>
    public static IEnumerable<IEntry> SearchVersionedItems(FileSystemSource source, string searchPattern, ValueInterval<Version> versionRange, SearchFilter filter)
    {
        ExceptionPolyfills.ThrowIfNull(source, nameof(source));

        VfsValidationKit.Arguments.ValidateSearchPattern(searchPattern, nameof(searchPattern));

        // Slash, backslash and colon are refused, so the pattern cannot carry a path or drive
        // part.
        if (searchPattern.AsSpan().ContainsAny('/', '\\', ':'))
            throw new ArgumentException("Invalid search pattern.", nameof(searchPattern));

        if (versionRange.IsEmpty || (searchPattern is not null && searchPattern.Length == 0))
        {
            // The region is degenerate - quickly return an empty sequence.
            return Array.Empty<IEntry>();
        }

        return CreateSearchIterator(source, searchPattern, (Interval<Version>)FrameworkVersions.ExpandUpper(in versionRange));
    }

    private static IEnumerable<(SemanticVersion Version, string Path)> EnumerateVersionDirectories(
        IReadOnlyFileSystemView fileSystemView,
        string path,
        Interval<Version> versionRange)
    {
        string query = "*";

        if (versionRange.IsBounded)
        {
            Version? from = versionRange.From.Value;
            // The query is narrowed only when both bounds are major.minor with no build; otherwise
            // every directory is listed and the range check alone filters.
            if (from is not null && from.Build == -1)
            {
                Version? to = versionRange.To.Value;
                if (to is not null && to.Build == -1)
                {
                    string fromText = string.Format("{0}", from);
                    // An exclusive upper bound becomes the last minor below it: [2.0, 3.0) gives
                    // 2, and [2.0, 2.5) gives 2.4.
                    string toText =
                        versionRange.To.Kind == IntervalBoundaryKind.Inclusive ?
                            string.Format("{0}", to) :
                        to.Minor == 0 ?
                            string.Format("{0}", to.Major - 1) :
                            string.Format("{0}.{1}", to.Major, to.Minor - 1);

                    string prefix = GetCommonPrefix(fromText, toText);
                    // Only whole components of the prefix are kept: 4.5 and 4.8 share "4." giving
                    // 4.*, while 1.0 and 2 share nothing, giving *.
                    query = prefix.Substring(0, prefix.LastIndexOf('.') + 1) + "*";
                }
            }
        }

        // The query only prunes the listing; IsVersionInRange still checks each parsed directory
        // against the full range.
        return
            fileSystemView.EnumerateDirectories(path, query)
            .Select(x => ParseVersionDirectory(fileSystemView, x))
            .Where(x => IsVersionInRange(x, versionRange));
    }

    private static string GetCommonPrefix(string a, string b)
    {
        // Compose a longest common prefix.
        int length = Math.Min(a.Length, b.Length);
        int same = 0;

        // Stops at the first differing character: 10.0 and 1.5 share just "1", which the trim to
        // the last dot then drops.
        while (same < length && a[same] == b[same])
            ++same;

        return a.Substring(0, same);
    }
}
