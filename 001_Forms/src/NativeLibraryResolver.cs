using Talrono.FX.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Stores the root without a trailing separator.
/// </summary>
readonly struct NativeLibraryResolver : IPathResolver2
{
    readonly string _rootPath;

    public NativeLibraryResolver(string rootPath)
    {
        _rootPath = PathPolyfills.TrimEndingDirectorySeparator(rootPath);
    }

    /// <inheritdoc/>
    public string RootPath =>
        _rootPath;

    /// <inheritdoc/>
    public string Qualify(string? path, Architecture? architecture) =>
        PathHelper2.GetDirectoryPath(RootPath, path);
}
