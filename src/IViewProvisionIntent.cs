/*
 * Extends the read-only view provisioning intent with executable, read-only and mapped paths,
 * search sources, a version and a processor architecture.
 */
using System.Runtime.InteropServices;
using Talrono.FX.IO.Vfs;
using Talrono.FX.Versioning;

interface IViewProvisionIntent :
    IReadOnlyFileSystemViewProvisionIntent
{
    string? GetExecutablePath();

    string? ReadOnlyPath();

    string? MapPath(string? relativePath);

    SearchSources GetSources();

    SemanticVersion GetVersion();

    Architecture GetArchitecture();
}
