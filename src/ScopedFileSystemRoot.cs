/*
 * Pairs a file system view with a base directory that is stored without a trailing separator, and
 * resolves subdirectories under it through PathUtilities.ResolveDirectoryPath.
 */
using Talrono.FX.IO.Vfs;

readonly struct ScopedFileSystemRoot : IReadOnlyFileSystemViewProvider, IReadOnlyFileSystemViewProvisionIntent
{
    readonly IReadOnlyFileSystemView _fileSystemView;
    readonly string _baseDirectory;

    public ScopedFileSystemRoot(IReadOnlyFileSystemView fileSystemView, string baseDirectory)
    {
        _fileSystemView = fileSystemView;
        _baseDirectory = _fileSystemView.TrimEndingDirectorySeparator(baseDirectory);
    }

    public string GetRootPath() => _baseDirectory;

    /// <summary>
    /// A null directory returns the root itself with a trailing separator.
    /// </summary>
    public string GetPathWithin(string? directory) => PathUtilities.ResolveDirectoryPath(_fileSystemView, GetRootPath(), directory);

    public IReadOnlyFileSystemView FileSystemView => _fileSystemView;
}
