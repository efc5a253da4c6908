using System.Collections.Generic;
using System.IO;

namespace Talrono.FX.IO.Vfs
{
	/// <summary>
	/// The file system views; <see cref="Local"/> is the machine's own disk.
	/// </summary>
	public static class FileSystemView
	{
		public static IReadOnlyFileSystemView Local { get; } = new LocalView();

		sealed class LocalView : IReadOnlyFileSystemView
		{
			public char DirectorySeparatorChar => Path.DirectorySeparatorChar;

			public string GetFullPath(string path) => Path.GetFullPath(path);

			public string CombinePaths(string path1, string path2) => Path.Combine(path1, path2);

			public string JoinPaths(params string[] paths) => Path.Combine(paths);

			public string GetFileName(string path) => Path.GetFileName(path);

			public string TrimEndingDirectorySeparator(string path) => PathPolyfills.TrimEndingDirectorySeparator(path);

			public bool FileExists(string path) => File.Exists(path);

			public bool DirectoryExists(string path) => Directory.Exists(path);

			public IEnumerable<string> EnumerateDirectories(string path) => Directory.EnumerateDirectories(path);
		}
	}
}
