/*
 * Resolves a path against a base directory into a full path, adding a trailing directory separator
 * when the path is null.
 */
#nullable enable

using System.IO;

static class PathHelper
{
    public static string GetFullDirectoryPath(string basePath, string? path)
    {
        string result = Path.GetFullPath(Path.Combine(basePath, path ?? string.Empty));
        if (path == null)
            result = string.Concat(result, Path.DirectorySeparatorChar.ToString());
        return result;
    }
}
