using System.Collections;
using System.Collections.Generic;

namespace Talrono.FX.Collections.Generic
{
	/// <summary>
	/// A small map kept as a list of pairs in the order they were added. Unlike a dictionary it
	/// takes a null key.
	/// </summary>
	public sealed class AssociativeArray<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
	{
		public AssociativeArray(int capacity, IEqualityComparer<TKey>? keyComparer = null)
		{
			m_Items = new List<KeyValuePair<TKey, TValue>>(capacity);
			KeyComparer = keyComparer ?? EqualityComparer<TKey>.Default;
		}

		readonly List<KeyValuePair<TKey, TValue>> m_Items;

		readonly IEqualityComparer<TKey> KeyComparer;

		int IndexOf(TKey key) => m_Items.FindIndex(x => KeyComparer.Equals(x.Key, key));

		public TValue this[TKey key]
		{
			get
			{
				int i = IndexOf(key);
				if (i < 0)
					throw new KeyNotFoundException();
				return m_Items[i].Value;
			}
			set
			{
				int i = IndexOf(key);
				if (i < 0)
					m_Items.Add(new KeyValuePair<TKey, TValue>(key, value));
				else
					m_Items[i] = new KeyValuePair<TKey, TValue>(key, value);
			}
		}

		/// <summary>
		/// Adds a pair; a key that is already there is an error.
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			if (IndexOf(key) >= 0)
				throw new System.ArgumentException(null, nameof(key));
			m_Items.Add(new KeyValuePair<TKey, TValue>(key, value));
		}

		public int Count => m_Items.Count;

		public IEnumerable<TKey> Keys => m_Items.ConvertAll(x => x.Key);

		public IEnumerable<TValue> Values => m_Items.ConvertAll(x => x.Value);

		public bool ContainsKey(TKey key) => IndexOf(key) >= 0;

		public bool TryGetValue(TKey key, out TValue value)
		{
			int i = IndexOf(key);
			value = i < 0 ? default! : m_Items[i].Value;
			return i >= 0;
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => m_Items.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
