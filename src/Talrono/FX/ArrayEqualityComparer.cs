using System.Collections.Generic;

namespace Talrono.FX
{
	/// <summary>
	/// Compares arrays element by element.
	/// </summary>
	public static class ArrayEqualityComparer
	{
		public static bool Equals<T>(T[]? x, T[]? y)
		{
			if (ReferenceEquals(x, y))
				return true;
			if (x is null || y is null || x.Length != y.Length)
				return false;

			var comparer = EqualityComparer<T>.Default;
			for (int i = 0; i < x.Length; i++)
			{
				if (!comparer.Equals(x[i], y[i]))
					return false;
			}
			return true;
		}

		public static int GetHashCode<T>(T[]? array)
		{
			if (array is null)
				return 0;

			var comparer = EqualityComparer<T>.Default;
			int hash = 17;
			foreach (T item in array)
				hash = unchecked(hash * 31 + (item is null ? 0 : comparer.GetHashCode(item)));
			return hash;
		}
	}
}
