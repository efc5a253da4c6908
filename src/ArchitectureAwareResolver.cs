/*
 * Resolves a library file name to a full path by choosing a directory from a per-architecture
 * table. The search steps down from the requested architecture, through X64 for Arm64, to the
 * required X86 entry, and then asks an optional fallback resolver. The table is copied and checked
 * once in the constructor, and lookups never change it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

#nullable enable

// ReSharper disable EmptyNamespace, ConvertNullableToShortForm, RedundantNameQualifier, RedundantBoolCompare
// ReSharper disable ConditionIsAlwaysTrueOrFalse
internal sealed class ArchitectureAwareResolver : LibraryResolver
{
    private readonly Version _version;
    private readonly IReadOnlyDictionary<Architecture, string> _paths;
    private readonly PathProber _prober;
    private readonly LibraryResolver? _fallback;

    public ArchitectureAwareResolver(IReadOnlyDictionary<Architecture, string> paths, Version version, string name, Version nameVersion, LibraryResolver? fallback)
    {
        // Copying means later changes to the caller's dictionary do not affect resolution.
        // ResolvePath reads the X86 entry with the indexer, so the check below prevents a
        // KeyNotFoundException there.
        _paths = paths.ToDictionary(x => x.Key, x => x.Value);
        if (!_paths.ContainsKey(Architecture.X86))
            throw new ArgumentException(string.Format(StringTable4.airm(-661665269), Architecture.X86), StringTable4.airm(-661665238));
        _version = version;
        _prober = new NamedVersion(name, nameVersion);
        _fallback = fallback;
    }

    public string Directory => PathUtility.afkm(Prober.__nf8cbca21adc99472d62ffc84, Prober.__nf8cbca21adc99472d62ffc84);

    public Version Version => _version;

    public string X86Path => _paths[Architecture.X86];

    public IEnumerable<Architecture> Architectures => _paths.Keys;

    public string? ResolvePath(string? name) => ResolvePath(name, RuntimeInformation.ProcessArchitecture);

    public string? ResolvePath(string? name, Architecture? architecture)
    {
        string? path = null;
        string? directory;

        // A null architecture or X86 skips this step and goes straight to the X86 directory.
        if (architecture.HasValue && architecture != Architecture.X86)
        {
            if (_paths.TryGetValue(architecture.Value, out directory))
                path = JoinDirectory(directory, name);
        }

        if (architecture == Architecture.Arm64 && !File.Exists(path) && _paths.TryGetValue(Architecture.X64, out directory))
            path = JoinDirectory(directory, name);

        // File.Exists returns false for null and for directories, so this catches every earlier
        // miss. For example, Arm64 with no Arm64 or X64 file lands here.
        if (!File.Exists(path))
            path = JoinDirectory(_paths[Architecture.X86], name);

        if (!File.Exists(path))
        {
            var fallback = Fallback;
            if (fallback != null)
            {
                var fallbackPath = fallback.ResolvePath(name, architecture);
                // The fallback's answer replaces the X86 candidate only if it exists, so a miss
                // everywhere returns the nonexistent X86 path, not null.
                if (File.Exists(fallbackPath))
                    path = fallbackPath;
            }
        }

        return path;
    }

    public PathProber Prober => _prober;

    public LibraryResolver? Fallback => _fallback;

    internal static string JoinDirectory(string directory, string? name)
    {
        string path = Path.GetFullPath(Path.Combine(directory, name ?? string.Empty));
        // A null name yields the directory itself with a trailing separator. Because File.Exists
        // is false for it, ResolvePath then returns the X86 directory.
        if (name == null)
            path = path + Path.DirectorySeparatorChar.ToString();
        return path;
    }
}
