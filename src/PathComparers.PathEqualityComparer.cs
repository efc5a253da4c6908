using Talrono.FX.IO;

internal static partial class PathComparers
{
	public sealed partial class PathEqualityComparer
	{
		/// <summary>
		/// Two non-null paths are equal under the file system's path comparison (without case on
		/// Windows and macOS), the same rule the hash uses.
		/// </summary>
		private static bool EqualsCore(string x, string y)
		{
			return FileSystem.PathComparer.Equals(x, y);
		}
	}
}
