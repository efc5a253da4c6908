/*
 * Describes one install rooted at a base path for a given version. It resolves paths beneath that
 * root and lazily builds its name, package identity and version directory. Directory depends on
 * Package, so both are created on first read and then cached. Sources added through AddItem are
 * later found by type through GetService.
 */
using Talrono.FX.IO;
using System;
using System.Diagnostics;
using System.IO;

sealed partial class InstallLocation : IInstall
{
    string? m_Directory;
    readonly Version m_Version;
    readonly string m_BasePath;
    string? m_Name;
    PackageBase? m_Package;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    ServiceLocator<IInstallSource> m_Sources;

    public InstallLocation(string basePath, Version version)
    {
        m_Version = version;
        // Trimming any trailing separator keeps BasePath in one form however callers pass it.
        m_BasePath = PathPolyfills.TrimEndingDirectorySeparator(basePath);
    }

    public string Directory => m_Directory ??= VersionDirectoryNames.GetVersionDirectory(Package.Version);

    public Version Version => m_Version;

    public string BasePath => m_BasePath;

    public string Name => m_Name ??= GetName();

    string GetName()
    {
        string? name = FindName();
        // The name is cached only on success: this throws before the ??= assignment, so a later
        // read of Name calls FindName again.
        if (name == null)
            throw new ProductNotFoundException(string.Format(StringTable4.GetString(-661655532), Version));
        return name;
    }

    public string ResolvePath(string? path)
    {
        string fullPath = Path.GetFullPath(Path.Combine(BasePath, path ?? string.Empty));
        // A null path resolves to the base directory itself, and the appended separator marks the
        // result as a directory.
        if (path == null)
            fullPath += Path.DirectorySeparatorChar;
        return fullPath;
    }

    public PackageBase Package =>
        m_Package ??= new PackageIdentity2(StringTable4.GetString(-661655403), KnownVersions.ToPackageVersion(Version));

    public T? GetService<T>() where T : class, IInstallSource => m_Sources.GetService<T>();

    internal void AddItem(IInstallSource source)
    {
        m_Sources.Register(source);
    }
}
