/// <summary>
/// Supplies the start directory and relative-path resolution that DirectoryTree reads.
/// </summary>
interface IInstallRoot
{
    string? GetFileSystemProvider();

    string GetLocator();

    string? GetRelativePath(string? relativePath);
}
