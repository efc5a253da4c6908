/*
 * Lists and looks up numbered revision directories below an install root. With no root path,
 * Enumerate starts at the directory that the source's GetFileSystemProvider returns and climbs
 * through every parent, scanning each level's "versions.15" subdirectory. With a root path, it
 * scans only that directory. Each entry whose name is all digits, other than "1" and ".refs",
 * becomes a DirectoryEntry made of the scanned folder's name and the parsed number. TryGetPath
 * goes the other way: it builds root/Name/Index from GetRelativePath(null) and returns null when
 * that directory does not exist, and GetPath turns that null into DirectoryNotFoundException.
 */
using Talrono.FX.IO;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

sealed partial class DirectoryTree :
    IVersionLocator
{
    readonly IInstallRoot source;

    public DirectoryTree(IInstallRoot fileSystemInfo)
    {
        source = fileSystemInfo;
    }

    public IEnumerable<DirectoryEntry> Enumerate(
        EnumerationFlags flags)
    {
        return Enumerate(null, flags);
    }

    public IEnumerable<DirectoryEntry> Enumerate(
        string? rootPath,
        EnumerationFlags flags)
    {
        if (rootPath == null)
        {
            string? root = source.GetFileSystemProvider();
            // The loop ends when GetDirectoryName returns null at the file system root. For
            // example, starting at "/a/b" it scans "/a/b/versions.15", then "/a/versions.15", then
            // "/versions.15".
            while (root != null)
            {
                string rootDirectory = Path.Combine(root, "versions.15");

                foreach (var path in EnumerateEntries(rootDirectory))
                    if (TryParseVersion(rootDirectory, path, out var version))
                        yield return version;

                root = Path.GetDirectoryName(root);
            }
        }
        else
        {
            foreach (var path in EnumerateEntries(rootPath))
                if (TryParseVersion(rootPath, path, out var version))
                    yield return version;
        }
    }

    static bool TryParseVersion(
        string rootPath,
        string path,
        out DirectoryEntry version)
    {
        var name = Path.GetFileName(path);
        // The name "1" is rejected before parsing, so that revision is never yielded.
        if (name == "1")
        {
            version = default;
            return false;
        }

        // NumberStyles.None accepts digits only: "12" gives 12, while "+12", " 12", "1.0" and
        // values too large for int all fail and are skipped.
        if (!int.TryParse(name, NumberStyles.None, NumberFormatInfo.InvariantInfo, out var revision))
        {
            version = default;
            return false;
        }

        // The name is the last segment of rootPath, so every entry from one scan shares it, such
        // as "versions.15".
        version = new DirectoryEntry(Path.GetFileName(rootPath), revision);
        return true;
    }

    IEnumerable<string> EnumerateEntries(string rootPath)
    {
        // A missing directory yields an empty sequence instead of throwing.
        if (!Directory.Exists(rootPath))
            yield break;

        foreach (var path in Directory.EnumerateFileSystemEntries(rootPath))
        {
            // The ".refs" entry is left out, and every other entry is passed on to parsing.
            if (!IsMatchingEntry(Path.GetFileName(path)))
                yield return path;
        }
    }

    static bool IsMatchingEntry(string name)
    {
        return string.Equals(
            name,
            ".refs",
            FileSystem.PathComparison);
    }

    public string GetPath(
        DirectoryEntry version)
    {
        return
            TryGetPath(version) ??
            throw new DirectoryNotFoundException(
                string.Format(CultureInfo.CurrentCulture, "A specified version is not found on the file system: \"{0}\"", version));
    }

    public string? TryGetPath(
        DirectoryEntry version)
    {
        string root = source.GetRelativePath(null);
        string versionText = version.Name;
        int revision = version.Index;
        string path = Path.Combine(
            root,
            versionText,
            revision.ToString(CultureInfo.InvariantCulture));

        // A missing revision directory gives null, which GetPath turns into an exception.
        if (!Directory.Exists(path))
            return default;

        return path;
    }

    public IInstallRoot Source => source;
}
