/*
 * Finds subdirectories whose names parse as semantic versions lying inside a version interval.
 * FindDirectories checks its arguments and returns nothing for an empty interval or an empty name.
 * Otherwise it passes the converted interval to CreateDirectoryEnumerable. EnumerateCandidates
 * narrows the wildcard sent to the file system where the bounds allow. It then parses each
 * directory name and keeps only the versions the interval contains.
 */
using Talrono.FX;
using Talrono.FX.IO.Vfs;
using Talrono.FX.IO.Vfs.Kits;
using Talrono.FX.Math.Intervals;
using Talrono.FX.Memory;
using Talrono.FX.Versioning;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

static partial class DirectoryScanner
{
    public static IEnumerable<IVfsViewIntent> FindVersionedDirectories(IViewProvisionIntent fileSystem, SemanticVersionFilter filter) =>
        FindDirectories(fileSystem, "*", ValueInterval.Infinite<Version>(), filter);

    public static IEnumerable<IVfsViewIntent> FindDirectories(IViewProvisionIntent fileSystem,
        string directory,
        ValueInterval<Version> versionInterval,
        SemanticVersionFilter filter)
    {
        // Validate arguments.
        ExceptionPolyfills.ThrowIfNull(fileSystem, nameof(fileSystem));
        VfsValidationKit.Arguments.ValidateSearchPattern(directory, nameof(directory));
        // Only a single path segment is accepted, so any separator or drive colon is rejected.
        if (System.MemoryExtensions.AsSpan(directory).ContainsAny('/', '\\', ':'))
        {
            throw new ArgumentException($"Denormalized directory paths are not allowed.", nameof(directory));
        }

        if (versionInterval.IsEmpty ||
            (directory != null && directory.Length == 0))
        {
            return Array.Empty<IVfsViewIntent>();
        }

        return CreateDirectoryEnumerable(fileSystem, directory, VersionList.ToInterval(in versionInterval));
    }

    static IEnumerable<(SemanticVersion Version, string Path)> EnumerateCandidates(IReadOnlyFileSystemView fileSystem,
        string directory,
        Interval<Version> versionInterval)
    {
        // Optimize the search pattern as much as we can.
        string searchPattern = null;
        // A narrower pattern is built only when both bounds exist and each is a two-part version,
        // with Build of -1. Otherwise every directory is listed and the final filter does all the
        // work.
        if (versionInterval.IsBounded)
        {
            var fromVersion = versionInterval.From.Value;
            if (fromVersion != null && fromVersion.Build == -1)
            {
                var toVersion = versionInterval.To.Value;
                if (toVersion != null && toVersion.Build == -1)
                {
                    var from = string.Format(@"{0}", fromVersion);
                    // An exclusive upper bound steps back to the last minor below it, or to the
                    // previous major when minor is 0. For example, [1.2, 1.5) gives "1.4" and
                    // [1.2, 2.0) gives "1".
                    var to = versionInterval.To.Kind == IntervalBoundaryKind.Inclusive ?
                        string.Format(@"{0}", toVersion) :
                        toVersion.Minor == 0 ? string.Format(@"{0}", toVersion.Major - 1) : string.Format(@"{0}.{1}", toVersion.Major, toVersion.Minor - 1);
                    var prefix = GetCommonPrefix(from, to);
                    // Cutting at the last dot keeps only whole components. For [1.2, 1.25] the
                    // shared prefix is "1.2", and "1.2*" would miss 1.3, so the pattern becomes
                    // "1.*". With no dot in the prefix the pattern is "*".
                    searchPattern = prefix.Substring(0, prefix.LastIndexOf('.') + 1) + "*";
                }
            }
        }

        if (searchPattern == null)
            searchPattern = "*";

        // The pattern is only a prefilter. Names that fail to parse are dropped, and Contains
        // makes the exact decision.
        return fileSystem.EnumerateDirectories(directory, searchPattern)
            .Select(x => (Version: SemanticVersion.TryParse(Path.GetFileName(x), out var v) ? v : null, Path: x))
            .Where(x => x.Version != null && versionInterval.Contains(x.Version.ToVersion()));
    }

    /// <summary>
    /// Returns the longest shared leading text, which is empty when the first characters differ.
    /// </summary>
    static string GetCommonPrefix(string a, string b)
    {
        int sizeToCheck = Math.Min(a.Length, b.Length);
        int i = 0;
        for (; i < sizeToCheck && a[i] == b[i]; ++i) { }
        return a.Substring(0, i);
    }
}
