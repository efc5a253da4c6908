/*
 * Combines a base and a relative path into a full path; a null relative path yields the base with
 * a trailing separator.
 */
using System.IO;

static class PathHelper2
{
    public static string GetDirectoryPath(string basePath, string? relativePath)
    {
        string path = Path.GetFullPath(Path.Combine(basePath, relativePath ?? string.Empty));
        if (relativePath == null)
            path = path + Path.DirectorySeparatorChar.ToString();
        return path;
    }
}
