/*
 * Resolves a file path inside per-architecture binary directories. It tries the requested
 * architecture first, then X64 for Arm64 requests, then the X86 directory, then an optional parent
 * lookup. The constructor copies the directory map and requires an X86 entry, which serves as both
 * the default directory and the name. The target version and configuration are stored for callers,
 * and ProductId is derived from the configuration's name and version.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Talrono.Evsatia.NET.Deployment.Resources;
using System.Runtime.InteropServices;
using System.IO;

internal sealed class ArchitectureResolver :
    IRuntimeEntry
{
    readonly IReadOnlyDictionary<Architecture, string> BinDirectoryMap;

    public ArchitectureResolver(
        IReadOnlyDictionary<Architecture, string> binDirectoryMap,
        Version targetVersion,
        string appConfigFileRelativePath,
        Version? appConfigFileVersion,
        IRuntimeEntry? parentConfigurationLookup)
    {
        // Copying into a new dictionary keeps later changes to the caller's map from reaching this
        // instance.
        BinDirectoryMap = binDirectoryMap.ToDictionary(_ => _.Key, _ => _.Value);

        // Assume that the default binaries are X86.
        if (!this.BinDirectoryMap.ContainsKey(Architecture.X86))
        {
            throw new ArgumentException(
                 string.Format(Resources.NetFx_x86AssumptionFailure_Fmt, Architecture.X86),
                 nameof(binDirectoryMap)
            );
        }

        TargetVersion = targetVersion;
        Configuration = new NamedVersion(appConfigFileRelativePath, appConfigFileVersion);

        Parent = parentConfigurationLookup;
    }

    public string ProductId => PlatformIdentifiers.ResolveProductIdByVersion(Configuration.Name, Configuration.Version);

    public string GetName() => BinDirectoryMap[Architecture.X86];

    public IEnumerable<Architecture> SupportedArchitectures => BinDirectoryMap.Keys;

    public string? GetVersion(string? relativePath)
    {
        return GetVersionFor(relativePath, RuntimeInformation.ProcessArchitecture);
    }

    public string? GetVersionFor(string? relativePath, Architecture? architecture)
    {
        string? directory = null;

        // Null or X86 skips this step; the X86 directory is tried below as the common fallback.
        if (architecture != null && architecture != Architecture.X86)
        {
            if (BinDirectoryMap.TryGetValue(architecture.Value, out var architectureBinDirectory))
                directory = CombinePath(architectureBinDirectory, relativePath);
        }

        // File.Exists(null) is false, so an Arm64 request with no Arm64 entry also falls through
        // to X64. Example: map {X86: a, X64: b}, Arm64 and "t.exe" give b\t.exe, or a\t.exe if
        // that file is missing.
        if (
            architecture == Architecture.Arm64 &&
            !File.Exists(directory) &&
            BinDirectoryMap.TryGetValue(Architecture.X64, out var x64BinDirectory)
        )
        {
            directory = CombinePath(x64BinDirectory, relativePath);
        }

        if (!File.Exists(directory))
        {
            directory = CombinePath(GetName(), relativePath);
        }

        // The parent result replaces the X86 candidate only if its file exists; otherwise the X86
        // path is returned even though no file is there.
        if (!File.Exists(directory))
        {
            // Try the parent lookup.
            var parentLookup = Parent;
            if (parentLookup != null)
            {
                var parentDirectory = parentLookup.GetVersionFor(relativePath, architecture);
                if (File.Exists(parentDirectory))
                    directory = parentDirectory;
            }
        }

        return directory;
    }

    public IRuntimeEntry? Parent { get; }
    
    public NamedVersion Configuration { get; }

    public Version TargetVersion { get; }

    internal static string CombinePath(string x, string? relativePath)
    {
        var result = Path.GetFullPath(Path.Combine(x, relativePath ?? string.Empty));
        // A null relative path yields the directory itself, with a trailing separator appended.
        if (relativePath == null)
            result = result + Path.DirectorySeparatorChar;
        return result;
    }
}
