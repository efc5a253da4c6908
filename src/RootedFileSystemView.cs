/*
 * Read-only view provider that pins a file-system view to a root directory and resolves paths
 * relative to it.
 */
using Talrono.FX.IO.Vfs;

internal readonly struct RootedFileSystemView : IReadOnlyFileSystemViewProvider, IReadOnlyFileSystemViewProvisionIntent
{
    readonly IReadOnlyFileSystemView m_View;
    readonly string m_RootPath;

    public RootedFileSystemView(IReadOnlyFileSystemView view, string rootPath)
    {
        m_View = view;
        // The trailing separator is trimmed once here, so RootPath and every ResolvePath call use
        // the trimmed root.
        m_RootPath = m_View.TrimEndingDirectorySeparator(rootPath);
    }

    public string RootPath => m_RootPath;

    public string ResolvePath(string path) => FileSystemViewHelpers.CombinePath(m_View, RootPath, path);

    public IReadOnlyFileSystemView FileSystemView => m_View;
}
