/*
 * Yields candidate directories for locating assemblies lazily, so the file system is touched only
 * as callers enumerate. One source descends one level into search-path subdirectories whose names
 * pass HasKnownPrefix. The other lists folders with a version under a root resolved from
 * LazyTarget, highest version first, and ends with the root itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static partial class AssemblyLocator3
{
    static IEnumerable<string> EnumerateNestedDirectories()
    {
        foreach (string searchPath in EnumerateSearchPaths())
        {
            foreach (string directory in Directory.EnumerateDirectories(searchPath))
            {
                if (!HasKnownPrefix(Path.GetFileName(directory)))
                    continue;

                foreach (string nestedDirectory in Directory.EnumerateDirectories(directory))
                    yield return nestedDirectory;
            }
        }
    }

    static IEnumerable<string> EnumerateVersionedDirectories()
    {
        TargetBase target = LazyTarget.Value;
        if (target == null)
            yield break;

        // The path resolves against the parent target when one exists.
        string rootPath = (target.Parent ?? target).ResolvePath(StringTable4.GetString(-661981424));
        if (!Directory.Exists(rootPath))
            yield break;

        var entries = Directory.EnumerateDirectories(rootPath, StringTable4.GetString(-661981401))
            .Select(ParseEntry)
            .Where(HasVersion)
            .OrderByDescending(SelectVersion);

        foreach (var entry in entries)
            yield return entry.Item1;

        yield return rootPath;
    }
}
