/*
 * Joins paths in a file system view into a full path; a null element yields the base path with a
 * trailing separator.
 */
using Talrono.FX.IO.Vfs;

internal static class PathJoiner
{
    public static string CombinePathIr(this IReadOnlyFileSystemView fsv, string path, string? elementPath)
    {
        var pt = fsv.GetFullPath(fsv.CombinePaths(path, elementPath ?? string.Empty));
        if (elementPath == null)
            pt += fsv.DirectorySeparatorChar;
        return pt;
    }
}
