/*
 * Resolves a path against a base directory into an absolute path.
 */
using System.IO;

internal static partial class PathUtilities
{
    public static string ResolveDirectory(string basePath, string path)
    {
        string result = Path.GetFullPath(Path.Combine(basePath, path ?? string.Empty));
        // A null path resolves to the base itself plus a separator, for example "/a" becomes
        // "/a/".
        if (path == null)
            result = result + Path.DirectorySeparatorChar.ToString();
        return result;
    }
}
