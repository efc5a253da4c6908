using System;
using System.Collections;

/// <summary>
/// The table behind PrefixNamespaceMap that its file uses and does not hold: the declarations in
/// the order they were made, each slot with its prefix, its namespace and the number of scopes
/// opened over it. A lookup finds the latest declaration of a prefix; closing a scope drops the
/// declarations made in it.
/// </summary>
internal sealed partial class PrefixNamespaceMap
{
	struct NamespaceEntry
	{
		public string prefix;
		public string ns;
		public int next;
	}

	/// <summary>
	/// Which declarations a copy of the table holds; None puts no limit on them.
	/// </summary>
	enum PrefixKey
	{
		None,
	}

	NamespaceEntry[] _Buckets;

	/// <summary>
	/// The number of slots in use; the slot at this index carries the scope count of the scope
	/// that is open.
	/// </summary>
	int _HashTable;

	int _Count;

	bool _Readonly;

	void InitTables()
	{
		_Buckets = new NamespaceEntry[8];
		_HashTable = 0;
		_Count = 0;
	}

	void ResetBuckets()
	{
		_Buckets = new NamespaceEntry[Math.Max(_Buckets.Length, 8)];
	}

	public void PushScope()
	{
		_Buckets[_HashTable].next++;
	}

	public void PopScope()
	{
		int scope = _Buckets[_HashTable].next;
		int last = _HashTable;
		while (last > 0 && _Buckets[last - 1].next == scope)
			last--;

		if (_Buckets[last].next > 0)
		{
			_Buckets[last].next--;
			for (int i = last; i < _HashTable; i++)
			{
				if (_Buckets[i].ns != null)
					_Count--;
			}

			Array.Clear(_Buckets, last + 1, _HashTable - last);
			_Buckets[last].prefix = null;
			_Buckets[last].ns = null;
			_HashTable = last;
		}
	}

	void _Add(string prefix, string ns)
	{
		if (_Readonly)
			throw new InvalidOperationException();

		int scope = _Buckets[_HashTable].next;

		// A prefix declared again in the same scope takes the new namespace in its slot.
		for (int i = _HashTable - 1; i >= 0 && _Buckets[i].next == scope; i--)
		{
			if (_Buckets[i].prefix == prefix)
			{
				_Buckets[i].ns = ns;
				return;
			}
		}

		if (_HashTable == _Buckets.Length - 1)
			Array.Resize(ref _Buckets, _Buckets.Length * 2);

		_Buckets[_HashTable].prefix = prefix;
		_Buckets[_HashTable].ns = ns;
		_HashTable++;
		_Count++;
		_Buckets[_HashTable].next = scope;
	}

	bool _Contains(string prefix)
	{
		return _GetNamespace(prefix) != null;
	}

	string _GetNamespace(string prefix)
	{
		for (int i = _HashTable - 1; i >= 0; i--)
		{
			if (_Buckets[i].prefix == prefix)
				return _Buckets[i].ns;
		}

		return null;
	}

	/// <summary>
	/// Takes the latest declaration of the prefix out of the table; the slot stays, without a
	/// namespace.
	/// </summary>
	void _RemoveFirst(string prefix)
	{
		if (_Readonly)
			throw new InvalidOperationException();

		for (int i = _HashTable - 1; i >= 0; i--)
		{
			if (_Buckets[i].prefix == prefix && _Buckets[i].ns != null)
			{
				_Buckets[i].ns = null;
				_Count--;
				return;
			}
		}
	}

	/// <summary>
	/// Each prefix with the namespace of its latest declaration.
	/// </summary>
	IDictionary PrivateCopyHashtableValues(PrefixKey key)
	{
		var copy = new Hashtable(_HashTable);
		for (int i = 0; i < _HashTable; i++)
		{
			if (_Buckets[i].ns != null)
				copy[_Buckets[i].prefix] = _Buckets[i].ns;
		}

		return copy;
	}

	public IDictionaryEnumerator GetEnumerator()
	{
		return ((Hashtable)PrivateCopyHashtableValues(PrefixKey.None)).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
