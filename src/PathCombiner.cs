/*
 * Combines and normalizes two paths; a null second part appends a separator so the result marks a
 * directory.
 */
using System.IO;

static class PathCombiner
{
    public static string CombinePath(string path1, string? path2)
    {
        var result = Path.GetFullPath(Path.Combine(path1, path2 ?? string.Empty));
        if (path2 == null)
            result += Path.DirectorySeparatorChar;
        return result;
    }
}
