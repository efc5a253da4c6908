/*
 * A singleton string comparer for paths. Equal strings match, a single null never matches, and
 * other pairs go to EqualsCore; hashing defers to FileSystem.PathComparer.
 */
using System.Collections.Generic;
using Talrono.FX.IO;

internal static partial class PathComparers
{
	public sealed partial class PathEqualityComparer : IEqualityComparer<string>
	{
		private PathEqualityComparer()
		{
		}

		public static readonly PathComparers.PathEqualityComparer Instance = new PathComparers.PathEqualityComparer();

		public bool Equals(string x, string y)
		{
			if (x != y)
			{
				if ((object)x != null && (object)y != null)
				{
					return EqualsCore(x, y);
				}
				return false;
			}
			return true;
		}

		public int GetHashCode(string obj)
		{
			return FileSystem.PathComparer.GetHashCode(obj);
		}
	}
}
