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
	}
}
