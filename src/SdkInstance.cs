/*
 * SDK entry that pairs a name, semantic version and source with a view rooted at its install path.
 * Path work is delegated to the rooted provider.
 */
using System.Diagnostics;
using Talrono.FX.IO.Vfs;
using Talrono.FX.Versioning;

internal sealed class SdkInstance : IEntry, IReadOnlyFileSystemViewProvisionIntent, IReadOnlyFileSystemViewProvider
{
    public SdkInstance(IReadOnlyFileSystemView view, string rootPath, string name, SemanticVersion version, FileSystemSource source)
    {
        m_Name = name;
        m_Version = version;
        m_Source = source;
        // GetPath, ResolvePath and FileSystemView all go through this provider, so they share one
        // root and view.
        m_Provider = new RootedFileSystemViewProvider(view, rootPath);
    }

    string m_Name;
    SemanticVersion m_Version;
    FileSystemSource m_Source;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly RootedFileSystemViewProvider m_Provider;

    /// <summary>
    /// Formats Name and Version with a format string taken from StringTable4.
    /// </summary>
    public string DisplayName => string.Format(StringTable4.Get(-662454769), Name, Version);

    public string Name => m_Name;

    public SemanticVersion Version => m_Version;

    public string GetPath() => m_Provider.GetRootPath();

    public string ResolvePath(string path) => m_Provider.ResolvePath(path);

    public IReadOnlyFileSystemView FileSystemView => m_Provider.FileSystemView;

    public FileSystemSource Source => m_Source;
}
