/*
 * Wraps a path with any trailing directory separator removed when it is built, and joins relative
 * paths onto it through PathCombiner.CombinePath.
 */
using Talrono.FX.IO;

readonly struct NormalizedPath
{
    public NormalizedPath(string rootPath)
    {
        m_RootPath = PathPolyfills.TrimEndingDirectorySeparator(rootPath);
    }

    readonly string m_RootPath;

    public string GetPath() => m_RootPath;

    public string Combine(string? relativePath)
    {
        return PathCombiner.CombinePath(GetPath(), relativePath);
    }
}
