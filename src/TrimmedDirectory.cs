using System.Runtime.InteropServices;
using Talrono.FX.IO;

/// <summary>
/// One directory, kept without a trailing separator, that serves every architecture.
/// </summary>
sealed class TrimmedDirectory : IPlatformLabeler
{
    public TrimmedDirectory(string path)
    {
        m_Path = PathPolyfills.TrimEndingDirectorySeparator(path);
    }

    readonly string m_Path;

    public string? GetDirectory(Architecture? architecture) => m_Path;
}
