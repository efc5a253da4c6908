/*
 * Joins a base path and a relative path into one absolute path, and marks the result as a
 * directory when no relative part is given.
 */
using System;
using System.IO;

static class DirectoryPathCombiner
{
    public static String CombineDirectoryPath(String basePath, String relativePath)
    {
        var path = Path.GetFullPath(Path.Combine(basePath, relativePath ?? String.Empty));
        // A null relative path resolves to basePath itself, so a trailing separator is added: on
        // Windows, base "C:\a" with null gives "C:\a\".
        if (relativePath == null)
            path += Path.DirectorySeparatorChar;
        return path;
    }
}
