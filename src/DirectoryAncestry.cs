/*
 * Lazily yields each parent directory of the path's full form, nearest first, and stops once the
 * root's parent comes back null.
 */
using System.Collections.Generic;
using System.IO;

internal static class DirectoryAncestry {
    internal static IEnumerable<string> GetAncestors(string path) {
        string directory = Path.GetFullPath(path);
        while (true) {
            directory = Path.GetDirectoryName(directory);
            if (directory == null) {
                yield break;
            }
            yield return directory;
        }
    }
}
