/*
 * Resolves a relative suffix against an ordered, non-empty list of base folders, with trailing
 * separators trimmed on construction. The first folder under which the combined path exists wins.
 * Failing that, a search of the folders' parent directories picks one folder. As a last resort,
 * the path under the first folder is returned.
 */
using Talrono.FX.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

readonly struct SearchPathList : IPathResolver
{
    readonly string[] _candidates;

    public SearchPathList(IEnumerable<string> candidates)
    {
        _candidates = [.. candidates.Select(PathPolyfills.TrimEndingDirectorySeparator!)];

        if (_candidates.Length == 0)
            throw new InvalidOperationException();
    }

    public string FirstPath => _candidates[0];

    /// <summary>
    /// Gets an optimal path for the current scenario.
    /// </summary>
    /// <param name="suffix">The path suffix.</param>
    public string ResolvePath(string? suffix)
    {
        // A rooted suffix bypasses the candidates and is returned unchanged.
        if (!string.IsNullOrEmpty(suffix))
        {
            if (Path.IsPathRooted(suffix))
                return suffix;
        }

        string? prefix = null;

        string path;

        foreach (var i in _candidates)
        {
            path = PathHelpers.CombineFullPath(i, suffix);
            if (PathPolyfills.Exists(path))
                return path;

            // Keeps the path under the first candidate as the final fallback.
            prefix ??= path;
        }

        // Each candidate is scored by FindIndexOfSubpath and the lowest score wins. For example,
        // scores 2 and 0 pick the second candidate, which is then combined with the suffix.
        if (suffix != null && _candidates.Length > 1)
        {
            var sameDriveCandidate = _candidates
                .Select(candidate => (Value: candidate, Score: FindIndexOfSubpath(candidate, suffix)))
                .Where(i => i.Score != null)
                .OrderBy(i => i.Score!.Value)
                .Select(i => i.Value)
                .FirstOrDefault();

            if (sameDriveCandidate != null)
                return Path.Combine(sameDriveCandidate, suffix);
        }

        return prefix ?? throw new InvalidOperationException();
    }

    string IPathResolver.Resolve(string? suffix, Architecture? architecture) =>
        ResolvePath(suffix);

    /// <summary>
    /// Numbers the subpaths of the parent directory of path from 0. Returns the number of the first
    /// one containing subpath, or null when none does.
    /// </summary>
    internal static int? FindIndexOfSubpath(string path, string subpath)
    {
        var directories = FileSystem.EnumerateSubpaths(Path.GetDirectoryName(path));

        return directories
            .Zip(Enumerable.Range(0, int.MaxValue), (name, index) => (Name: name, Index: index))
            .Where(i => PathPolyfills.Exists(Path.Combine(i.Name, subpath)))
            .Select(i => (int?)i.Index)
            .FirstOrDefault();
    }
}
