/*
 * Pairs a read-only file system view with a root directory and resolves paths within that root
 * through the same view.
 */
using Talrono.FX.IO.Vfs;

readonly struct ReadOnlyViewProvider : IReadOnlyFileSystemViewProvider, IReadOnlyFileSystemViewProvisionIntent
{
    readonly IReadOnlyFileSystemView _fileSystemView;
    readonly string _root;

    public ReadOnlyViewProvider(IReadOnlyFileSystemView fileSystemView, string root)
    {
        _fileSystemView = fileSystemView;
        // The trailing separator is trimmed once here, so GetRootPath and every resolved path
        // start from the same normalized root.
        _root = _fileSystemView.TrimEndingDirectorySeparator(root);
    }

    public string GetRootPath() => _root;

    public string GetPathWithin(string? path)
    {
        return PathUtilities.ResolveDirectoryPath(_fileSystemView, GetRootPath(), path);
    }

    public IReadOnlyFileSystemView FileSystemView => _fileSystemView;
}
