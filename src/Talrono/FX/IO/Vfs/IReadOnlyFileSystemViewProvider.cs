namespace Talrono.FX.IO.Vfs
{
	/// <summary>
	/// Hands out the file system view that its paths belong to.
	/// </summary>
	public interface IReadOnlyFileSystemViewProvider
	{
		IReadOnlyFileSystemView FileSystemView { get; }
	}
}
