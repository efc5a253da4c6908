/*
 * A path resolver rooted at a fixed directory stored without a trailing separator. Every lookup
 * joins the requested path to that root through PathHelper2 and ignores the architecture argument.
 */
using Talrono.FX.IO;
using System.Runtime.InteropServices;

readonly struct NativeLibraryResolver : IPathResolver2
{
    readonly string _rootPath;

    public NativeLibraryResolver(string rootPath)
    {
        _rootPath = PathPolyfills.TrimEndingDirectorySeparator(rootPath);
    }

    /// <inheritdoc/>
    public string DefaultPath =>
        _rootPath;

    /// <inheritdoc/>
    public string GetPath(string? path, Architecture? architecture) =>
        PathHelper2.GetDirectoryPath(DefaultPath, path);
}
