/*
 * Maps component keys to directories laid out as root/name/number under the provider's root
 * directory, and parses such directories back into keys. Each lookup checks the file system at the
 * moment it is called.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Talrono.FX.IO;

sealed partial class AssemblyProbe : DirectoryResolverBase
{
    public AssemblyProbe(ManifestItem2 provider)
    {
        rootProvider = provider;
    }

    public IEnumerable<ComponentKey> Enumerate(QueryOptions options) => Enumerate(null, options);

    /// <summary>
    /// Succeeds only when the directory's leaf name is digits alone, because NumberStyles.None
    /// rejects signs, spaces and separators. For example, a leaf of "3" yields number 3, with the
    /// path's leaf as the name. One reserved leaf name is rejected before parsing.
    /// </summary>
    static bool TryParseEntry(string path, string directory, out ComponentKey key)
    {
        var name = Path.GetFileName(directory);
        if (name == StringTable2.GetString(1680959523))
        {
            key = default;
            return false;
        }

        if (!int.TryParse(name, NumberStyles.None, NumberFormatInfo.InvariantInfo, out var number))
        {
            key = default;
            return false;
        }

        key = new ComponentKey(Path.GetFileName(path), number);
        return true;
    }

    static bool PathEquals(string path) => string.Equals(path, StringTable2.GetString(1680959573), FileSystem.PathComparison);

    public string GetDirectory(ComponentKey key)
    {
        var result = TryGetDirectory(key);
        if (result == null)
            throw new DirectoryNotFoundException(string.Format(StringTable2.GetString(1680959579), key));

        return result;
    }

    /// <summary>
    /// Builds rootDir/name/number, writing the number with invariant digits. Returns null rather
    /// than throwing when that directory is absent.
    /// </summary>
    public string? TryGetDirectory(ComponentKey key)
    {
        var rootDir = rootProvider.RootDirectory;
        var name = key.GetName();
        var number = key.GetNumber().ToString(NumberFormatInfo.InvariantInfo);

        var path = Path.Combine(rootDir, name, number);

        if (!Directory.Exists(path))
            return null;

        return path;
    }

    public ManifestItem2 RootProvider => rootProvider;

    ManifestItem2 rootProvider;
}
