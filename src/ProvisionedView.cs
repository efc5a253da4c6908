using Talrono.FX.IO.Vfs;

/// <summary>
/// Pairs a read-only file-system view with a path that the view trims of any trailing directory
/// separator at construction; fileSystemView must not be null.
/// </summary>
internal readonly struct ProvisionedView : IReadOnlyFileSystemViewProvider, IReadOnlyFileSystemViewProvisionIntent
{
  private readonly IReadOnlyFileSystemView fileSystemView;
  private readonly string path;

  public ProvisionedView(IReadOnlyFileSystemView fileSystemView, string path)
  {
    this.fileSystemView = fileSystemView;
    this.path = this.fileSystemView.TrimEndingDirectorySeparator(path);
  }

  public IReadOnlyFileSystemView FileSystemView
  {
    get
    {
      return this.fileSystemView;
    }
  }
}
