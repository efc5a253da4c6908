/*
 * Maps architectures, with null as an architecture-neutral key, to directories and finds a file's
 * path. It tries the requested architecture, then X64 for an Arm64 request, then a default
 * directory chosen once in the constructor, which throws if none can be chosen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Talrono.FX;
using Talrono.FX.Collections.Generic;
using Talrono.FX.IO;
using Talrono.FX.Linq;

internal readonly struct ArchitecturePathResolver : IPathResolver2
{
    readonly IReadOnlyDictionary<Architecture?, string> _paths;
    readonly Architecture? _defaultArchitecture;

    public ArchitecturePathResolver(IReadOnlyDictionary<Architecture?, string> paths)
    {
        _paths = paths.ToAssociativeArray(x => x.Key, x => x.Value, null);

        var defaultArchitecture = GetDefaultArchitecture(_paths.Keys);
        if (!defaultArchitecture.HasValue)
            throw new InternalErrorException(StringTable4.GetString(-661659222));
        _defaultArchitecture = defaultArchitecture.Value;
    }

    public string DefaultPath => _paths[_defaultArchitecture];

    public string GetPath(string? fileName, Architecture? architecture)
    {
        string? path = null;

        if (_paths.TryGetValue(architecture, out var directory))
            path = PathHelper2.GetDirectoryPath(directory, fileName);

        if (architecture == Architecture.Arm64 &&
            !PathPolyfills.Exists(path) &&
            _paths.TryGetValue(Architecture.X64, out directory))
        {
            path = PathHelper2.GetDirectoryPath(directory, fileName);
        }

        // The default directory is the last resort, and its path is returned without an existence
        // check.
        if (!PathPolyfills.Exists(path))
            path = PathHelper2.GetDirectoryPath(DefaultPath, fileName);

        return path;
    }

    internal static Optional<Architecture?> GetDefaultArchitecture(IEnumerable<Architecture?> architectures)
    {
        // Each key is wrapped in Optional.Some so that a found null key still counts as a result.
        // The rules are tried in order: ScalarOrDefault, then the first null key, then the first
        // key equal to the process architecture.
        var candidates = architectures.Select(Optional.Some);

        var result = candidates.ScalarOrDefault();
        if (result.HasValue)
            return result.Value;

        result = candidates.FirstOrDefault(x => !x.Value.HasValue);
        if (result.HasValue)
            return result.Value;

        return candidates.FirstOrDefault(x => x.Value == RuntimeInformation.ProcessArchitecture);
    }
}
