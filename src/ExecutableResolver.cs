/*
 * Maps an existing file path to the real program behind it by trying each tool platform root in
 * turn. A file that is a link in the root's locator directory has its target name split into a
 * package name and a key. The package name selects a directory from the root's manifest tree, and
 * a YAML manifest inside that directory gives a command for the key. The first token of that
 * command, joined to the package directory, is the candidate. The first candidate that exists on
 * disk wins; otherwise the input path is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Talrono.FX.Collections.Generic;
using Talrono.FX.Diagnostics;
using Talrono.FX.IO;

static class ExecutableResolver
{
    [return: NotNullIfNotNull("filePath")]
    public static String ResolveRealPath(String filePath)
    {
        // Paths that don't name an existing file, null included, are returned as given, which
        // keeps the NotNullIfNotNull contract.
        if (File.Exists(filePath))
        {
            return ToolDiscovery.GetPlatforms(default)
                .Select(root => ResolveThroughRoot(root, filePath))
                .FirstOrDefault(path => File.Exists(path))
                ?? filePath;
        }

        return filePath;
    }

    static String ResolveThroughRoot(IInstallRoot root, String filePath)
    {
        if (!TryGetLinkTarget(filePath, out var linkDirectory, out var linkTarget))
            return null;

        // Only links whose directory is equivalent to this root's locator directory are handled
        // here; any other link gives null so the next root is tried.
        if (!FileSystem.PathsAreEquivalent(linkDirectory, root.GetRelativePath(root.GetLocator())))
            return null;

        var fileName = Path.GetFileName(linkTarget);
        // The name is split at the first dot: "tool.run" gives name "tool" and key "run", "a.b.c"
        // gives "a" and "b.c", and a name with no dot such as "tool" uses "tool" for both.
        var dotIndex = fileName.IndexOf('.');
        String name;
        String extension;
        if (dotIndex == -1)
        {
            extension = name = fileName;
        }
        else
        {
            name = fileName.Substring(0, dotIndex);
            extension = fileName.Substring(dotIndex + 1);
        }

        var tree = ManifestReader.CreateProvider(root);
        // Only the first directory entry matching the name is used; a default entry means the
        // package is unknown to this root.
        var entry = tree.Enumerate(name, EnumerationFlags.Directories).FirstOrDefault();
        if (entry == default(DirectoryEntry))
            return null;

        var directory = tree.TryGetPath(entry);
        if (directory == null)
            return null;

        var command = ReadCommandFromManifest(directory, extension);
        if (command == null)
            return null;

        // The command is split like a command line, and only its first token, the program, is
        // kept, so any arguments are dropped; the program is then resolved against the package
        // directory.
        var program = CommandLine.Split(command).FirstOrDefault();
        if (program == null)
            return null;

        return Path.Combine(directory, program);
    }

    static Boolean TryGetLinkTarget(String filePath, [MaybeNullWhen(false)] out String directory, [MaybeNullWhen(false)] out String target)
    {
        throw new PlatformNotSupportedException();
    }

    /// <summary>
    /// Looks up a section map at the top of the manifest, then the map under key, then a string
    /// field of that map; a missing file, a null document, a missing level or a value of the wrong
    /// type each yields null.
    /// </summary>
    static String ReadCommandFromManifest(String directory, String key)
    {
        var manifestPath = Path.Combine(directory, ResourceStrings.Get(-939558595), ResourceStrings.Get(-939558622));
        if (!File.Exists(manifestPath))
            return null;

        IReadOnlyDictionary<Object, Object> document;
        using (var reader = File.OpenText(manifestPath))
        {
            document = YamlReader.ReadYaml(reader);
        }

        if (document == null)
            return null;

        var section = document.GetValueOrDefault(ResourceStrings.Get(-939558574)) as IReadOnlyDictionary<Object, Object>;
        if (section == null)
            return null;

        var entry = section.GetValueOrDefault(key) as IReadOnlyDictionary<Object, Object>;
        if (entry == null)
            return null;

        return entry.GetValueOrDefault(ResourceStrings.Get(-939558585)) as String;
    }
}
