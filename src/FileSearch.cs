/*
 * Finds candidate files for an executable name. A name with a directory part is searched only in
 * that directory, and any directories the caller passed are ignored. A bare name is searched in
 * the caller's directories, followed by the entries of an environment path variable split on the
 * platform path separator with empty entries dropped. On Windows, suffixes read from another
 * environment variable are also applied to the name; on other systems only the exact name is
 * passed to FindFiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Talrono.FX;

static partial class FileSearch
{
    public static IEnumerable<string> SearchExecutable(string name)
    {
        return SearchExecutableInPaths(name, null);
    }

    public static IEnumerable<string> SearchExecutableInPaths(string name, [Marker] IEnumerable<string> directories)
    {
        // A null name throws, but an empty name returns an empty sequence.
        if (name == null)
            throw new ArgumentNullException(ResourceStrings.Get(-939556877));

        if (name.Length == 0)
            return Array.Empty<string>();

        var directory = Path.GetDirectoryName(name).Nullify();
        if (directory != null)
        {
            // For "bin/tool", the search becomes name "tool" in the single directory "bin".
            name = Path.GetFileName(name);
            directories = new SingleItemList<String>(directory);
        }
        else
        {
            // The caller's directories are listed before the environment path entries.
            if (directories == null)
                directories = Array.Empty<string>();

            var path = Environment.GetEnvironmentVariable(ResourceStrings.Get(-939556872));
            if (!String.IsNullOrEmpty(path))
                directories = directories.Concat(path.Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries));
        }

        return SearchWithExtensions(name, directories);
    }

    static IEnumerable<String> SearchWithExtensions(String name, IEnumerable<String> directories)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            var pathExtensions = Environment.GetEnvironmentVariable(ResourceStrings.Get(-939556883));
            // If the suffix variable is unset or empty, the suffix set is built from an empty
            // list.
            var extensions = !String.IsNullOrEmpty(pathExtensions) ? pathExtensions.Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries) : Array.Empty<String>();
            return FindFiles(directories, name, new SuffixSet(extensions).SuffixedNames);
        }

        return FindFiles(directories, name, null);
    }
}
