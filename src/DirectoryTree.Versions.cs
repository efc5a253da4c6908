/*
 * Lazily yields version entries found in directories under the source's directory.
 * EnumerateNamedEntries chooses the candidate directories. For each candidate, EnumerateVersions
 * either probes one fixed subdirectory or hands every subdirectory to TryParseVersion.
 */
using Talrono.FX.IO;
using System;
using System.Collections.Generic;
using System.IO;

sealed partial class DirectoryTree : IVersionLocator
{
    public IEnumerable<DirectoryEntry> EnumerateVersions(string? rootName, EnumerationFlags criteria)
    {
        // This iterator runs this check only when enumeration starts, not when the method is
        // called. A null name skips the check and searches every entry.
        if (rootName != null)
            DirectoryEntry.ValidateNameChars(rootName.AsSpan(), ResourceStrings.GetString(-939557296));

        foreach (var entry in EnumerateNamedEntries(rootName))
        {
            // With Direct set, only one fixed subdirectory is probed, and it is resolved to its
            // real path first. Otherwise each immediate subdirectory is tried.
            if ((criteria & EnumerationFlags.Direct) != 0)
            {
                var path = Path.Combine(entry, ResourceStrings.GetString(-939557312));
                if (Directory.Exists(path) &&
                    TryParseVersion(entry, FileSystem.GetRealPath(path), out var version))
                {
                    yield return version;
                }
            }
            else
            {
                foreach (var subdirectory in Directory.EnumerateDirectories(entry))
                {
                    if (TryParseVersion(entry, subdirectory, out var version))
                        yield return version;
                }
            }
        }
    }

    IEnumerable<string> EnumerateNamedEntries(string? name)
    {
        // Because && binds tighter than ||, an empty name yields nothing, and so does any name
        // IsMatchingEntry accepts.
        if (name != null && name.Length == 0 || IsMatchingEntry(name))
            yield break;

        var directory = source.GetFileSystemProvider();

        // A given name yields at most one path, and only if that directory exists.
        if (name != null)
        {
            var path = Path.Combine(directory, name);
            if (Directory.Exists(path))
                yield return path;
            yield break;
        }

        foreach (var path in Directory.EnumerateDirectories(directory))
        {
            if (IsMatchingEntry(Path.GetFileName(path)))
                continue;

            yield return path;
        }
    }
}
