using Talrono.FX.IO.Vfs;

internal static partial class Platform
{
	/// <summary>
	/// Whether the platform's entry (a file or a folder named for the platform) stands under the
	/// relative name in the view.
	/// </summary>
	static bool IsPlatformEntry(IReadOnlyFileSystemView fileSystemView, string relativeName, string platformName)
	{
		string path = fileSystemView.CombinePaths(relativeName, platformName);
		return fileSystemView.DirectoryExists(path) || fileSystemView.FileExists(path);
	}
}
