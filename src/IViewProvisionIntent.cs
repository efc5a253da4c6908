using System.Runtime.InteropServices;
using Talrono.FX.IO.Vfs;
using Talrono.FX.Versioning;

/// <summary>
/// Extends the read-only view provision intent with path mapping.
/// </summary>
interface IViewProvisionIntent :
    IReadOnlyFileSystemViewProvisionIntent
{
    string? __ne5d24ec59fcac1b928a609c5();

    string? ReadOnlyPath();

    /// <summary>
    /// A null relative path is accepted.
    /// </summary>
    string? MapPath(string? relativePath);

    SearchSources GetSources();

    SemanticVersion GetVersion();

    Architecture GetArchitecture();
}
