using System.Collections.Generic;

namespace Talrono.FX.Collections.Generic
{
	/// <summary>
	/// Helpers for collections.
	/// </summary>
	public static class CollectionExtensions
	{
		/// <summary>
		/// Adds the items to the collection in order.
		/// </summary>
		public static void AddRange<T>(this ICollection<T> collection, params T[] items)
		{
			foreach (var item in items)
				collection.Add(item);
		}

		/// <summary>
		/// An associative array of the source's pairs, which, unlike a dictionary, takes a null key;
		/// a key that comes twice is an error.
		/// </summary>
		public static AssociativeArray<TKey, TValue> ToAssociativeArray<TSource, TKey, TValue>(this IEnumerable<TSource> source, System.Func<TSource, TKey> keySelector, System.Func<TSource, TValue> valueSelector, IEqualityComparer<TKey>? keyComparer)
		{
			var result = new AssociativeArray<TKey, TValue>(0, keyComparer);
			foreach (var item in source)
				result.Add(keySelector(item), valueSelector(item));
			return result;
		}
	}
}
