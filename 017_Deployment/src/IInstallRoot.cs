/// <summary>
/// Supplies the root used to locate versions.
/// </summary>
interface IInstallRoot
{
    string? __n1c251afefad1bba907f3b7b1();

    /// <summary>
    /// A null argument is used to obtain the root itself.
    /// </summary>
    string? GetRelativePath(string? relativePath);
}
