using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Talrono.FX;
using Talrono.FX.IO;
using Talrono.FX.Linq;

internal static partial class PathHelpers2
{
    /// <summary>
    /// Enumerates directories in the specified directory that match the search patterns, using a value to determine whether to search subdirectories.
    /// </summary>
    /// <param name="pattern">A pattern applied to the enumerated directories.</param>
    /// <param name="rootPath">The absolute or relative path to search.</param>
    /// <param name="searchPatterns">One or more search patterns that specify multiple search strings for directories.</param>
    /// <param name="searchOption">One of the enumeration values that specifies whether the search operation should include all subdirectories or only the current directory.</param>
    /// <returns>The enumerable of strings representing directories matching the search criteria.</returns>
    public static IEnumerable<string> EnumerateMatchingDirectories(string pattern, string rootPath, IEnumerable<string>? searchPatterns, SearchOption searchOption)
    {
        // A null or empty pattern list means all directories.
        searchPatterns = Empty.Nullify(searchPatterns) ?? new[] { "*" };

        try
        {
            // A missing root gives an empty result instead of an exception.
            if (!Directory.Exists(rootPath))
                return Enumerable.Empty<string>();

            // A directory matched by several patterns is reported once, compared with the
            // platform's path comparer.
            return
                searchPatterns
                .SelectMany(x => EnumerateDirectoriesForPattern(pattern, rootPath, searchOption, x))
                .Distinct(FileSystem.PathComparer)
                .Select(x => MapDirectoryPath(pattern, rootPath, x))
                .ToList();
        }
        catch (UnauthorizedAccessException) { }
        catch (IOException) { }

        return Enumerable.Empty<string>();
    }

    /// <summary>
    /// Indicates whether a given directory name consists of a single component without any path separation
    /// characters.
    /// </summary>
    /// <param name="directoryName">The directory name to check.</param>
    /// <returns><c>true</c> if a given directory name consists of a single name component; <c>false</c> otherwise.</returns>
    public static bool IsBareFileName(string directoryName) => string.Equals(directoryName, Path.GetFileName(directoryName), FileSystem.PathComparison);

    /// <summary>
    /// Retrieves the parent directory of the specified path.
    /// </summary>
    /// <param name="path">The path for which to retrieve the parent directory.</param>
    /// <returns>
    /// The containing directory if the path represents an existing file;
    /// otherwise, the same path.
    /// </returns>
    [return: NotNullIfNotNull(nameof(path))]
    public static string? GetExistingDirectory(string? path)
    {
        // A bare file name has an empty directory part, so the current directory "." is used
        // instead.
        static string GetNonEmptyDirectoryPath(string path) => Empty.Nullify(Path.GetDirectoryName(path)) ?? ".";

        if (File.Exists(path))
            return GetNonEmptyDirectoryPath(path!);

        return path;
    }

    /// <summary>
    /// Retrieves the first candidate path that exists in the file system.
    /// </summary>
    /// <param name="path">A name to look for.</param>
    /// <param name="defaultPaths">A collection of candidate locations.</param>
    /// <returns>
    /// The only candidate, or the first existing candidate, or the first candidate.
    /// </returns>
    public static string FindFirstExistingFile(string path, IEnumerable<string> defaultPaths)
    {
        // Memoized because the candidates are enumerated up to three times below.
        var dps = defaultPaths.Select(x => CombineSearchPath(x, path)).Memoize();

        // A single candidate is returned without checking that it exists; otherwise the first
        // existing one wins, and failing that the first one. An empty candidate list throws.
        return
            dps.ScalarOrDefault() ??
            dps.FirstOrDefault(File.Exists) ??
            dps.First();
    }
}
