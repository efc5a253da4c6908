static partial class VersionUtils
{
	readonly partial struct VersionKey
	{
		/// <summary>
		/// The order of two parts, or null when they are equal, so that the next part decides.
		/// </summary>
		static int? CompareComponent(ushort a, ushort b)
		{
			int result = a.CompareTo(b);
			return result == 0 ? null : result;
		}
	}
}
