using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrono.FX.Linq
{
	public static class EnumerableExtensions
	{
		/// <summary>
		/// Enumerates the source once; later passes read the same elements again.
		/// </summary>
		public static IEnumerable<T> Memoize<T>(this IEnumerable<T> source)
		{
			if (source == null)
				throw new ArgumentNullException(nameof(source));

			return source as IReadOnlyCollection<T> ?? (IEnumerable<T>)source.ToList();
		}

		/// <summary>
		/// The only element, or the default value when there is none or more than one.
		/// </summary>
		public static T? ScalarOrDefault<T>(this IEnumerable<T> source)
		{
			if (source == null)
				throw new ArgumentNullException(nameof(source));

			using var e = source.GetEnumerator();
			if (!e.MoveNext())
				return default;
			var result = e.Current;
			if (e.MoveNext())
				return default;
			return result;
		}

		/// <summary>
		/// Whether the source has at least the given number of elements; reads no further.
		/// </summary>
		public static bool CountIsAtLeast<T>(this IEnumerable<T> source, int count)
		{
			if (source == null)
				throw new ArgumentNullException(nameof(source));
			if (count <= 0)
				return true;
			if (source is ICollection<T> collection)
				return collection.Count >= count;

			using var e = source.GetEnumerator();
			while (e.MoveNext())
			{
				if (--count == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Whether the source begins with the elements of <paramref name="prefix"/>, in order.
		/// </summary>
		public static bool StartsWith<T>(this IEnumerable<T> source, IEnumerable<T> prefix, IEqualityComparer<T>? comparer = null)
		{
			if (source == null)
				throw new ArgumentNullException(nameof(source));
			if (prefix == null)
				throw new ArgumentNullException(nameof(prefix));
			comparer ??= EqualityComparer<T>.Default;

			using var e = source.GetEnumerator();
			foreach (var item in prefix)
			{
				if (!e.MoveNext() || !comparer.Equals(e.Current, item))
					return false;
			}
			return true;
		}
	}
}
