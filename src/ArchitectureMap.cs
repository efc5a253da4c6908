/*
 * Maps each processor architecture to an ordered list of candidate directories and resolves a
 * resource name to a full path under one of them. The constructor copies the map and picks a
 * default architecture with FirstArchitecture, and throws if none qualifies. GetPath first tries
 * the requested architecture, then the default one. If neither yields an existing path, it
 * combines the default's first directory with the name, whether or not that path exists.
 */
using Talrono.FX.IO;
using Talrono.FX.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

readonly partial struct ArchitectureMap : IPathResolver2
{
    readonly IReadOnlyDictionary<Architecture, IEnumerable<string>> _Locations;
    readonly Architecture _DefaultArchitecture;

    public ArchitectureMap(IReadOnlyDictionary<Architecture, IEnumerable<string>> locations)
    {
        // Copies the entries into a new dictionary, so adding or removing keys in the caller's map
        // later does not change this one.
        _Locations = locations.ToDictionary(i => i.Key, i => i.Value);

        var architecture = FirstArchitecture(_Locations.Keys);
        if (!architecture.HasValue)
            throw new TargetException("Cannot select suitable variation.");

        _DefaultArchitecture = architecture.Value;
    }

    /// <summary>
    /// Throws if the default architecture's list is empty, because First has no element to return.
    /// </summary>
    public string DefaultPath => _Locations[_DefaultArchitecture].First();

    public string GetPath(string? resourceName, Architecture? architecture)
    {
        string? result;

        // A missing or default architecture skips straight to the default list, so the same
        // directories are not scanned twice.
        if (architecture.HasValue && architecture != _DefaultArchitecture)
        {
            if (_Locations.TryGetValue(architecture.Value, out var variations))
            {
                result = FirstExistingPath(variations, resourceName);
                if (result != null)
                    return result;
            }
        }

        var variations2 = _Locations[_DefaultArchitecture];
        if ((result = FirstExistingPath(variations2, resourceName)) != null)
            return result;

        return PathHelpers.CombineFullPath(DefaultPath, resourceName);
    }

    internal static Architecture? FirstArchitecture(IEnumerable<Architecture> architectures)
    {
        var candidates = architectures.Cast<Architecture?>();

        var prevailingArchitecture = candidates.ScalarOrDefault();
        if (!prevailingArchitecture.HasValue)
            return candidates.FirstOrDefault(IsPreferredArchitecture);

        return prevailingArchitecture;
    }

    internal static string? FirstExistingPath(IEnumerable<string> variations, string? resourceName)
    {
        foreach (var i in variations)
        {
            var s = PathHelpers.CombineFullPath(i, resourceName);
            if (!PathPolyfills.Exists(s))
                continue;

            return s;
        }

        return null;
    }
}
