using System.Collections.Generic;

namespace Talrono.FX.IO.Vfs
{
	/// <summary>
	/// A read-only view of a file system: paths are built and tested through the view, so the
	/// same code runs on the local disk or on another tree.
	/// </summary>
	public interface IReadOnlyFileSystemView
	{
		char DirectorySeparatorChar { get; }

		string GetFullPath(string path);

		string CombinePaths(string path1, string path2);

		string JoinPaths(params string[] paths);

		string GetFileName(string path);

		string TrimEndingDirectorySeparator(string path);

		bool FileExists(string path);

		bool DirectoryExists(string path);

		IEnumerable<string> EnumerateDirectories(string path);
	}
}
