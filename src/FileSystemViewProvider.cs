/*
 * Describes a read-only file system view for one module, with version and source info, and
 * delegates path lookups to a ReadOnlyViewProvider built from that view and module.
 */
using System.Diagnostics;
using Talrono.FX.IO.Vfs;
using Talrono.FX.Versioning;

internal sealed class FileSystemViewProvider : ViewProviderBase, IReadOnlyFileSystemViewProvisionIntent, IReadOnlyFileSystemViewProvider
{
    string? _productVersionText;
    ProductDescriptor? _product;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly ReadOnlyViewProvider _viewProvider;

    public FileSystemViewProvider(IReadOnlyFileSystemView fileSystemView, string module, SemanticVersion version, FileSystemSource source)
    {
        Version = version;
        Source = source;

        _viewProvider = new ReadOnlyViewProvider(fileSystemView, module);
    }

    /// <summary>
    /// Computed on first read and then cached; Product below is built the same way from the same
    /// string table entry.
    /// </summary>
    public string ProductVersionText => _productVersionText ??=
        ProductIdentity.FormatProductVersion(StringTable4.GetString(-661664294), Version);

    public SemanticVersion Version { get; }

    public string RootPath => _viewProvider.GetRootPath();

    /// <summary>
    /// Path resolution is scoped to the module given to the constructor.
    /// </summary>
    public string ResolvePath(string? path) => _viewProvider.GetPathWithin(path);

    public ProductDescriptor Product => _product ??=
        new NamedProductDescriptor(StringTable4.GetString(-661664294), FrameworkVersions.NormalizeVersion((System.Version)Version));

    public FileSystemSource Source { get; }

    public IReadOnlyFileSystemView FileSystemView => _viewProvider.FileSystemView;
}
