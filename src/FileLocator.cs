/*
 * Lazily lists candidate file paths: the preferred file first, then primary paths, then fallback
 * paths, each resolved against the application base directory.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal abstract partial class FileLocator
{
    private static IEnumerable<string> GetBaseDirectoryPaths(IEnumerable<string> paths)
    {
        if (paths == null)
            yield break;
        // Null or empty entries are skipped, and a rooted entry comes back from Path.Combine
        // unchanged.
        string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        foreach (string path in paths)
        {
            if (!string.IsNullOrEmpty(path))
                yield return Path.Combine(baseDirectory, path);
        }
    }

    private IEnumerable<string> EnumerateExistingFiles(bool includeMissing)
    {
        yield return GetPreferredFile();
        foreach (string path in GetBaseDirectoryPaths(GetPrimaryPaths()))
        {
            // Primary paths may be yielded without an existence check, but fallback paths always
            // need the file to exist.
            if (includeMissing)
                yield return path;
            else if (File.Exists(path))
                yield return path;
        }
        foreach (string path in GetBaseDirectoryPaths(GetFallbackPaths()))
        {
            if (File.Exists(path))
                yield return path;
        }
    }
}
