using System.IO;

namespace Talrono.FX.IO
{
	/// <summary>
	/// Path helpers that the older framework lacks.
	/// </summary>
	public static class PathPolyfills
	{
		/// <summary>
		/// Drops one trailing separator unless the path is a root ("/" or "C:\").
		/// </summary>
		public static string TrimEndingDirectorySeparator(string path)
		{
			if (string.IsNullOrEmpty(path))
				return path;

			char last = path[path.Length - 1];
			if ((last == Path.DirectorySeparatorChar || last == Path.AltDirectorySeparatorChar) &&
				path.Length > Path.GetPathRoot(path)!.Length)
			{
				return path.Substring(0, path.Length - 1);
			}
			return path;
		}

		/// <summary>
		/// True for an existing file or directory.
		/// </summary>
		public static bool Exists(string? path) => FileSystem.EntryExists(path);

		/// <summary>
		/// The path of <paramref name="path"/> as seen from the folder <paramref name="relativeTo"/>.
		/// </summary>
		public static string GetRelativePath(string relativeTo, string path) => Path.GetRelativePath(relativeTo, path);
	}
}
