/*
 * Loads layered configuration files from several places and answers value lookups across them. The
 * static loaders gather ConfigFile candidates from a directory path's prefixes, a global default
 * file, and user-profile hidden files under a per-solution and per-project folder. They pass the
 * list to ConfigFile.LinkChain and root a ConfigNode at its last entry. A node reaches its other
 * files only by following DataSource links. GetConfigValue searches those files, cached after the
 * first lookup, newest Version first, and returns the first matching value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Talrono.FX.IO;
using Talrono.FX.Linq;

sealed class ConfigNode : ConfigSource3
{
    readonly ConfigFile rootFile;
    /// <summary>
    /// Filled on the first lookup and never refreshed, so files linked into the chain afterwards
    /// are not seen by this node.
    /// </summary>
    IEnumerable<ConfigFile>? cachedFiles;

    ConfigNode(ConfigFile file)
    {
        rootFile = file;
    }

    /// <summary>
    /// Lazily follows DataSource links from the root until one is null; a node with one unlinked
    /// file yields just that file.
    /// </summary>
    IEnumerable<ConfigFile> BuildChain()
    {
        var current = rootFile;
        while (current != null)
        {
            yield return current;
            current = current.DataSource;
        }
    }

    IEnumerable<ConfigFile> GetCachedFiles() => cachedFiles ??= GetFilesOrdered().ToList();

    /// <summary>
    /// DistinctBy keeps the first file met along the chain for each manifest path, and the stable
    /// descending sort keeps chain order among files of equal Version.
    /// </summary>
    IEnumerable<ConfigFile> GetFilesOrdered() => BuildChain()
        .DistinctBy(x => x.ManifestFilePath, FileSystem.PathComparer)
        .OrderByDescending(x => x.Version);

    /// <summary>
    /// The user-profile chain becomes the parent, or an empty source when there is none; a null
    /// directory skips the per-directory search.
    /// </summary>
    public static ConfigSource3 LoadFromContext(string? directoryPath, ProjectContext2 context)
    {
        var parent = LoadFromEnvironment(context) ?? NullConfigSource.Create();

        string? filePath;
        if (directoryPath == null)
            filePath = null;
        else
            filePath = Path.Combine(directoryPath, FileSystemPaths.GetDefaultName());

        return LoadWithParent(filePath, null, parent, true);
    }

    /// <summary>
    /// Builds a node from this one file alone, with no parent chain and no directory walk; a
    /// missing file throws FileNotFoundException.
    /// </summary>
    public static ConfigSource3 LoadFromFile(string filePath)
    {
        if (!File.Exists(filePath))
            throw new FileNotFoundException("Evsatia.NET readonly information is not available.", filePath);

        var file = new ConfigFile(Path.GetDirectoryName(filePath) ?? string.Empty, Path.GetFileName(filePath), false);

        return FromFiles(new[] { file });
    }

    static ConfigFile? FindConfigFile(string? directoryPath, string? fileName)
    {
        if (directoryPath == null)
            directoryPath = string.Empty;

        // With no file name, the global directory is searched for the first existing alias name; a
        // missing global directory or no match yields null.
        if (fileName == null)
        {
            var baseDirectoryPath = FileSystemPaths.GetDirectoryPath(ConfigFileKind.Global);
            if (baseDirectoryPath == null)
                return null;

            var filePath = PathHelpers2.FindFirstExistingFile(baseDirectoryPath, FileSystemPaths.GetAliasNames());
            if (!File.Exists(filePath))
                return null;

            return TryCreateFile(directoryPath, filePath, false);
        }
        else
        {
            if (!File.Exists(Path.Combine(directoryPath, fileName)))
                return null;

            return TryCreateFile(directoryPath, fileName, false);
        }
    }

    static ConfigSource3 LoadWithParent(string? directoryPath, string? fileName, ConfigSource3 parent, bool includeDefault)
    {
        var files = new List<ConfigFile>();

        // Only when no explicit file name is given are candidates taken from every prefix of the
        // path, root first, with unreadable ones dropped by TryCreateFile.
        if (directoryPath != null && string.IsNullOrEmpty(fileName))
        {
            foreach (var subpath in EnumerateSubpaths(directoryPath))
            {
                var file = TryCreateFile(directoryPath, subpath, false);
                if (file != null)
                    files.Add(file);
            }
        }

        return CollectChain(directoryPath, fileName, files, parent, includeDefault);
    }

    /// <summary>
    /// Resulting list order: directory candidates, then the default file when includeDefault is
    /// set, then the parent node's chain when no file name was given.
    /// </summary>
    static ConfigSource3 CollectChain(string? directoryPath, string? fileName, List<ConfigFile> files, ConfigSource3 parent, bool includeDefault)
    {
        if (includeDefault)
        {
            var file = FindConfigFile(directoryPath, fileName);
            if (file != null)
                files.Add(file);
        }

        var parentNode = parent as ConfigNode;
        if (parentNode != null && string.IsNullOrEmpty(fileName))
            files.AddRange(parentNode.BuildChain());

        return FromFiles(files);
    }

    /// <summary>
    /// An empty list yields an empty source; otherwise the node is rooted at the last file, so the
    /// order built by the callers decides where the DataSource walk starts.
    /// </summary>
    static ConfigSource3 FromFiles(IReadOnlyList<ConfigFile> files)
    {
        int count = files.Count;
        if (count == 0)
            return NullConfigSource.Create();

        ConfigFile.LinkChain(files);

        return new ConfigNode(files[count - 1]);
    }

    /// <summary>
    /// Returns null when there is no user directory. Null solution or project names become empty,
    /// and Path.Combine skips empty parts, so missing names just shorten the searched path.
    /// </summary>
    static ConfigSource3? LoadFromEnvironment(ProjectContext2? context)
    {
        var rootPath = FileSystemPaths.GetDirectoryPath(ConfigFileKind.User);
        if (rootPath == null)
            return null;

        string path;
        if (context != null)
        {
            var solutionName = context.GetSolutionName() ?? string.Empty;
            var projectName = context.GetProjectName() ?? string.Empty;
            path = Path.Combine(rootPath, "Projects", solutionName, projectName);
        }
        else
        {
            path = rootPath;
        }

        return FindInAncestors(rootPath, path);
    }

    static ConfigSource3? FindInAncestors(string rootPath, string path)
    {
        var files = new List<ConfigFile>();

        foreach (var subpath in FileSystem.EnumerateSubpaths(path))
        {
            // Prefixes above rootPath are skipped, so files are gathered only from rootPath down
            // to path, shallowest first, and marked fixed.
            if (!FileSystem.PathStartsWith(subpath, rootPath))
                continue;

            foreach (var candidateFileName in PathHelpers2.EnumerateMatchingDirectories(rootPath, subpath, FileSystemPaths.GetHiddenNames(), SearchOption.TopDirectoryOnly))
            {
                var file = TryCreateFile(rootPath, candidateFileName, true);
                if (file != null)
                    files.Add(file);
            }
        }

        if (files.Count == 0)
            return null;

        ConfigFile.LinkChain(files);

        return new ConfigNode(files.Last());
    }

    /// <summary>
    /// Yields each directory prefix of a rooted path with a trailing separator, then the full path.
    /// For "/a/b/c", the root "/" trims to "", giving "/". The separator search from index 2 then
    /// gives "/a/", from 4 gives "/a/b/", and from 6 finds none, so "/a/b/c" ends the sequence. For
    /// @"C:\x" it yields @"C:\" then @"C:\x".
    /// </summary>
    static IEnumerable<string> EnumerateSubpaths(string p)
    {
        string? current = null;
        while (true)
        {
            string next;
            if (current == null)
            {
                var s = Path.GetPathRoot(p);
                if (s == null)
                    yield break;

                current = s.Trim(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                next = current + Path.DirectorySeparatorChar;
            }
            else
            {
                var i = p.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, current.Length + 1);
                if (i < 0)
                {
                    next = p;
                    yield return next;

                    yield break;
                }
                else
                {
                    next = p.Substring(0, i + 1);
                }
            }

            yield return next;

            current = next;
        }
    }

    /// <summary>
    /// Any XmlException or InvalidOperationException from splitting the path or constructing the
    /// ConfigFile becomes null, so one unreadable candidate is skipped instead of aborting the
    /// load.
    /// </summary>
    static ConfigFile? TryCreateFile(string? baseDirectoryPath, string fileName, bool isFixed)
    {
        try
        {
            var (splitFileName, directoryPath) = SplitPath(baseDirectoryPath, fileName);
            return new ConfigFile(directoryPath, splitFileName, isFixed);
        }
        catch (XmlException)
        {
        }
        catch (InvalidOperationException)
        {
        }

        return null;
    }

    /// <summary>
    /// A rooted b is split on its own. A b with directory parts is joined to a first, so a "/cfg"
    /// with b "sub/app.xml" gives ("app.xml", "/cfg/sub"). A bare name keeps a as its directory.
    /// Throws InvalidOperationException when no directory part can be taken, as for a root path.
    /// </summary>
    static (string FileName, string DirectoryPath) SplitPath(string? a, string b)
    {
        string fileName;
        string directoryPath;

        if (Path.IsPathRooted(b))
        {
            fileName = Path.GetFileName(b);
            directoryPath = Path.GetDirectoryName(b) ?? throw new InvalidOperationException();
        }
        else if (!PathHelpers2.IsBareFileName(b))
        {
            var p = Path.Combine(a ?? string.Empty, b);

            fileName = Path.GetFileName(p);

            directoryPath = Path.GetDirectoryName(p) ?? throw new InvalidOperationException();
        }
        else
        {
            fileName = b;
            directoryPath = a!;
        }

        return (fileName, directoryPath);
    }

    /// <summary>
    /// Scans files newest Version first, skipping files where ScalarOrDefault gives no
    /// environment-variables element. Within that element it looks at the children of the key
    /// elements and takes the value attribute of the first child whose name attribute equals value.
    /// The first file with a hit wins; null when none has one.
    /// </summary>
    public string? GetConfigValue(string key, string value, bool combine)
    {
        foreach (var file in GetCachedFiles())
        {
            var n = file.ApplicationManifest.Elements("environment-variables").ScalarOrDefault();
            if (n is null)
                continue;
            var v = n.Elements(key)
                .SelectMany(static y => y.Elements())
                .FirstOrDefault(x => x.Attribute("name")?.Value == value)?.Attribute("value")?.Value;
            if (v is not null)
            {
                // With combine set, a relative value is turned into a path based on the location
                // of the file that declared it.
                if (combine)
                    v = CombineRelative(file.DirectoryPath, file.FileName, v);

                return v;
            }
        }

        return null;
    }

    /// <summary>
    /// A relative c is joined under a after resolving it against the directory part of b; for a
    /// "/cfg", b "sub/app.xml", c "data" the result is "/cfg/sub/data". An empty a or b, or a c
    /// that is not a relative URI, is returned unchanged.
    /// </summary>
    static string CombineRelative(string? a, string? b, string c)
    {
        if (Uri.TryCreate(c, UriKind.Relative, out _) && !string.IsNullOrEmpty(a) && !string.IsNullOrEmpty(b))
        {
            var bPath = Path.GetDirectoryName(b) ?? throw new InvalidOperationException();
            return Path.Combine(a, ResolveRelativePath(bPath, c));
        }

        return c;
    }

    /// <summary>
    /// A c with a one-character separator root, such as "/data", is re-rooted onto the root of a;
    /// any other c is simply combined with a.
    /// </summary>
    static string ResolveRelativePath(string a, string c)
    {
        var l = Path.GetPathRoot(c);
        if (l != null && l.Length == 1 &&
            (l[0] == Path.DirectorySeparatorChar || c[0] == Path.AltDirectorySeparatorChar))
        {
            // Unix style rooted path. Replace root with appropiate directory separator.
            var root = Path.GetPathRoot(a) ?? throw new InvalidOperationException();
            return Path.Combine(root, c.Substring(1));
        }

        return Path.Combine(a, c);
    }
}
