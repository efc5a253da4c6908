/*
 * Represents a versioned directory. It stores a version and a root path with any trailing
 * separator removed, and resolves relative paths against that root. It also builds a single
 * deployment locator the first time one is asked for. The parent link is a plain settable
 * reference with no checks.
 */
using Talrono.FX.IO;
using System;
using System.IO;

sealed class ChildDirectory : VersionedItem
{
    private readonly Version _version;
    private readonly string _directory;
    private DirectoryLocator? _directoryLocator;
    private VersionedItem? _parent;

    public ChildDirectory(string directory, Version version)
    {
        _version = version;
        // Trimming means Directory returns the root in one form, whether or not the caller passed
        // a trailing separator.
        _directory = PathPolyfills.TrimEndingDirectorySeparator(directory);
    }

    /// <inheritdoc/>
    public Version Version => _version;
    
    /// <inheritdoc/>
    public string Directory => _directory;

    /// <inheritdoc/>
    public string Metadata =>
        FullRuntimeTagFormatter.FormatFullTag(Version);

    /// <inheritdoc/>
    public string ResolvePath(string? path)
    {
        var uri = Path.GetFullPath(Path.Combine(Directory, path ?? "")); 
        // A null path resolves to the root itself, and the appended separator marks the result as
        // a directory, so a root of /opt/x becomes /opt/x/.
        if (path is null)
            uri += Path.DirectorySeparatorChar;

        return uri;
    }

    /// <inheritdoc/>
    public DirectoryLocator DeploymentBase => _directoryLocator ??= new ToolInfo("", Version);

    ///<inheritdoc/>
    public VersionedItem? Parent
    {
        get => _parent;
        set => _parent = value;
    }
}
