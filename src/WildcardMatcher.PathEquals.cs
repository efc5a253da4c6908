using Talrono.FX.IO;

static partial class WildcardMatcher
{
	public sealed partial class PathEqualityComparer
	{
		static bool PathEquals(string x, string y) => FileSystem.PathComparer.Equals(x, y);
	}
}
