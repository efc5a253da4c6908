using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Talrono.FX.IO
{
	/// <summary>
	/// File system rules of the running platform: how paths compare and where links lead.
	/// </summary>
	public static class FileSystem
	{
		/// <summary>
		/// Paths compare without case on Windows and macOS, with case elsewhere.
		/// </summary>
		public static StringComparison PathComparison { get; } =
			RuntimeInformation.IsOSPlatform(OSPlatform.Windows) || RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ?
				StringComparison.OrdinalIgnoreCase :
				StringComparison.Ordinal;

		public static StringComparer PathComparer { get; } =
			PathComparison == StringComparison.OrdinalIgnoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;

		/// <summary>
		/// Compares full paths, so "a/b/../c" and "a/c" are equal.
		/// </summary>
		public static IEqualityComparer<string> PathEquivalenceComparer { get; } = new EquivalenceComparer();

		public static bool PathsAreEquivalent(string? pathA, string? pathB) =>
			PathEquivalenceComparer.Equals(pathA, pathB);

		/// <summary>
		/// Whether the I/O failure is a denied access to a file: access denied, or a sharing or
		/// lock violation (the file is held by another process).
		/// </summary>
		public static bool IsAccessViolationException(IOException exception)
		{
			switch (exception.HResult & 0xFFFF)
			{
				case 5:  // ERROR_ACCESS_DENIED
				case 32: // ERROR_SHARING_VIOLATION
				case 33: // ERROR_LOCK_VIOLATION
					return (exception.HResult & 0xFFFF0000) == 0x80070000;
				default:
					return false;
			}
		}

		public static bool EntryExists(string? path) => File.Exists(path) || Directory.Exists(path);

		public static long GetFileSize(string path) => new FileInfo(path).Length;

		/// <summary>
		/// The parts of a path between its directory separators, empty parts left out.
		/// </summary>
		public static string[] SplitPath(string path) =>
			path.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

		/// <summary>
		/// True when <paramref name="path"/> is <paramref name="basePath"/> or lies below it, part by
		/// part, so "a/bc" does not start with "a/b".
		/// </summary>
		public static bool PathStartsWith(string path, string basePath)
		{
			var parts = SplitPath(path);
			var baseParts = SplitPath(basePath);
			if (baseParts.Length > parts.Length)
				return false;
			for (int i = 0; i < baseParts.Length; i++)
			{
				if (!string.Equals(parts[i], baseParts[i], PathComparison))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Follows symbolic links in every part of the path; a path that does not exist comes back
		/// as its full form.
		/// </summary>
		public static string GetRealPath(string path)
		{
			var fullPath = Path.GetFullPath(path);
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				return fullPath;

			var result = realpath(fullPath, IntPtr.Zero);
			if (result == IntPtr.Zero)
				return fullPath;
			try
			{
				return Marshal.PtrToStringAnsi(result) ?? fullPath;
			}
			finally
			{
				free(result);
			}
		}

		[DllImport("libc", SetLastError = true)]
		static extern IntPtr realpath(string path, IntPtr resolvedPath);

		[DllImport("libc")]
		static extern void free(IntPtr pointer);

		static string? Normalize(string? path) =>
			path == null ? null : PathPolyfills.TrimEndingDirectorySeparator(Path.GetFullPath(path));

		sealed class EquivalenceComparer : IEqualityComparer<string>
		{
			public bool Equals(string? x, string? y) => string.Equals(Normalize(x), Normalize(y), PathComparison);

			public int GetHashCode(string obj) => PathComparer.GetHashCode(Normalize(obj) ?? string.Empty);
		}
	}
}
