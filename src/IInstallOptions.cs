using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// The setters configure state that the install methods below then use.
/// </summary>
interface IInstallOptions
{
    void SetArchitecture(Architecture architecture);

    void SetSettingsFilePath(string path);

    void SetEnabled(bool enabled);
    void SetForced(bool forced);
    bool IsQuiet();
    void SetQuiet(bool quiet);

    /// <summary>
    /// A null version means no specific version is requested.
    /// </summary>
    void InstallAsync(
        string path,
        bool enabled,
        int? version,
        CancellationToken cancellationToken);

    void InstallNamedAsync(
        string name,
        CancellationToken cancellationToken);

    void InstallEnabledAsync(
        bool enabled,
        CancellationToken cancellationToken);

    void InstallVersionAsync(
        int? version,
        CancellationToken cancellationToken);
}
