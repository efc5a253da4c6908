/*
 * DirectoryTree implements this contract: it enumerates revision entries from the source root or
 * from a given directory, and maps an entry back to its directory.
 */
using System.Collections.Generic;

interface IVersionLocator
{
    IEnumerable<DirectoryEntry> Enumerate(EnumerationFlags flags);

    IEnumerable<DirectoryEntry> Enumerate(
        string? rootPath,
        EnumerationFlags flags);

    string GetPath(
        DirectoryEntry version);

    string? TryGetPath(
        DirectoryEntry version);

    IInstallRoot Source { get; }
}
