/*
 * Wraps a directory string with its trailing separator trimmed on construction, and joins further
 * paths onto it through PathCombiner.
 */
using Talrono.FX.IO;

readonly struct DirectoryPath
{
    public DirectoryPath(string dir)
    {
        m_Dir = PathPolyfills.TrimEndingDirectorySeparator(dir);
    }

    readonly string m_Dir;

    public string GetPath() => m_Dir;

    public string CombineWith(string path) => PathCombiner.CombinePath(GetPath(), path);
}
