/*
 * A versioned directory that stores a version and a base path trimmed of its trailing separator.
 * It resolves relative paths against the base path. Directory is derived from the PackageId of a
 * lazily created package locator and formatted by RuntimeTagFormatter.
 */
using Talrono.FX.IO;
using System;
using System.IO;

sealed class VersionedDirectory : ReleaseInfo
{
    private readonly Version _version;
    private readonly string _basePath;
    private PackageLocator? _packageLocator;

    public VersionedDirectory(string basePath, Version version)
    {
        _version = version;
        _basePath = PathPolyfills.TrimEndingDirectorySeparator(basePath);
    }

    /// <inheritdoc/>
    public string Directory =>
        RuntimeTagFormatter.FormatMajorMinorTag(DeploymentBase.PackageId);

    /// <inheritdoc/>
    public Version Version => _version;
    
    /// <inheritdoc/>
    public string BasePath => _basePath;
    
    /// <inheritdoc/>
    public string ResolvePath(string? path)
    {
        var uri = Path.GetFullPath(Path.Combine(BasePath, path ?? "")); 
        // A null path yields the base path with one trailing separator, so the result reads as a
        // directory.
        if (path is null)
            uri += Path.DirectorySeparatorChar;

        return uri;
    }
    
    /// <inheritdoc/>
    public PackageLocator DeploymentBase => _packageLocator ??= new PackageInfo("", NetFrameworkVersions.TruncateVersion(Version));
}
