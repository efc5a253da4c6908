using System.Collections.Generic;

namespace Talrono.FX
{
	/// <summary>
	/// Combines hash codes.
	/// </summary>
	public static class HashCodeEx
	{
		/// <summary>
		/// Combines the hash codes of the items of a sequence, in order, as the comparer gives them.
		/// </summary>
		public static int SequenceCombine<T>(IEnumerable<T> source, IEqualityComparer<T> comparer)
		{
			if (source == null)
				return 0;

			comparer ??= EqualityComparer<T>.Default;
			unchecked
			{
				int hash = 17;
				foreach (T item in source)
					hash = hash * 31 + (item == null ? 0 : comparer.GetHashCode(item));
				return hash;
			}
		}
	}
}
