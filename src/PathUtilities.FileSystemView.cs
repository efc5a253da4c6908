/*
 * Resolves a directory relative to a base through a file system view; a null directory returns the
 * normalized base with a trailing separator.
 */
using Talrono.FX.IO.Vfs;

static partial class PathUtilities
{
    public static string ResolveDirectoryPath(IReadOnlyFileSystemView fs, string baseDirectory, string? directory)
    {
        var result = fs.GetFullPath(fs.CombinePaths(baseDirectory, directory ?? string.Empty));
        if (directory == null)
            result += fs.DirectorySeparatorChar; // trailing separator means a directory
        return result;
    }
}
