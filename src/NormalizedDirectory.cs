using Talrono.FX.IO;

/// <summary>
/// Evsatia.NET path resolver.
/// </summary>
readonly struct NormalizedDirectory
{
    /// <summary>
    /// Trimming the trailing separator means "C:\x\" and "C:\x" yield the same root.
    /// </summary>
    public NormalizedDirectory(string rootPath)
    {
        m_RootPath = PathPolyfills.TrimEndingDirectorySeparator(rootPath);
    }

    readonly string m_RootPath;

    /// <summary>
    /// Gets the root path of the Evsatia.NET installation.
    /// </summary>
    public string GetDirectory() => m_RootPath;

    /// <summary>
    /// A null relative path is passed to the combiner unchanged; ResolvePath relies on this.
    /// </summary>
    public string Combine(string? relativePath)
    {
        return DirectoryPathCombiner.CombineDirectoryPath(GetDirectory(), relativePath);
    }
}
