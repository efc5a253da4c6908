using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Caching;

namespace Talrono.FX.Runtime.Caching
{
	/// <summary>
	/// A dictionary kept in an <see cref="ObjectCache"/> under a name, so the cache's policy decides
	/// how long the whole dictionary lives.
	/// </summary>
	public static class ObjectCacheDictionary
	{
		/// <summary>
		/// Returns the value for a key from the named dictionary, creating the dictionary and the value
		/// when they are missing.
		/// </summary>
		public static TValue GetOrAdd<TKey, TValue>(
			ObjectCache cache,
			TKey key,
			Func<TValue> valueFactory,
			Func<CacheItemPolicy> policyFactory,
			string name,
			IEqualityComparer<TKey> comparer)
		{
			if (cache == null)
				throw new ArgumentNullException(nameof(cache));
			if (valueFactory == null)
				throw new ArgumentNullException(nameof(valueFactory));

			// The type names are part of the entry name, so dictionaries of other types never meet.
			string entryName = name + "|" + typeof(TKey).FullName + "|" + typeof(TValue).FullName;
			var dictionary = cache.Get(entryName) as ConcurrentDictionary<TKey, TValue>;
			if (dictionary == null)
			{
				var created = new ConcurrentDictionary<TKey, TValue>(comparer ?? EqualityComparer<TKey>.Default);
				dictionary = cache.AddOrGetExisting(entryName, created, policyFactory?.Invoke() ?? new CacheItemPolicy())
					as ConcurrentDictionary<TKey, TValue> ?? created;
			}

			return dictionary.GetOrAdd(key, _ => valueFactory());
		}
	}
}
