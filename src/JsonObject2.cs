internal sealed partial class JsonObject2 : TreeNode, System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TreeNode, TreeNode>>, System.Collections.IEnumerable
{
	private DispatchMode metadata;
	/// <summary>
	/// Every constructor and Add overload stores into this one map, and VisitTarget rewrites it in
	/// place.
	/// </summary>
	private readonly IdMap<TreeNode, TreeNode> entries = new ObjectMap<TreeNode, TreeNode>();
	public JsonObject2()
	{
	}
	/// <summary>
	/// Pairs are copied into the map in the order the sequence yields them.
	/// </summary>
	public JsonObject2(System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<TreeNode, TreeNode>> pairs)
	{
		foreach (System.Collections.Generic.KeyValuePair<TreeNode, TreeNode> pair in pairs)
		{
			entries.Add(pair);
		}
	}
	/// <summary>
	/// Items alternate key, value, key, value. An odd count throws after the earlier pairs are
	/// added, so [a, b, c] stores a→b and then throws on c.
	/// </summary>
	public JsonObject2(System.Collections.Generic.IEnumerable<TreeNode> items)
	{
		entries = new ObjectMap<TreeNode, TreeNode>();
		using (System.Collections.Generic.IEnumerator<TreeNode> enumerator = items.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				TreeNode key = enumerator.Current;
				if (!enumerator.MoveNext())
				{
					throw new System.ArgumentException(StringTable4.Get(-661703019));
				}
				Add(key, enumerator.Current);
			}
		}
	}
	public IdMap<TreeNode, TreeNode> GetEntries()
	{
		return entries;
	}
	public DispatchMode GetMetadata()
	{
		return metadata;
	}
	public void SetMetadata(DispatchMode value)
	{
		metadata = value;
	}
	public void Add(TreeNode key, TreeNode value)
	{
		entries.Add(key, value);
	}
	/// <summary>
	/// The string overloads wrap each string in a NameReference before storing it.
	/// </summary>
	public void Add(string key, TreeNode value)
	{
		entries.Add(new NameReference(key), value);
	}
	public void Add(TreeNode key, string value)
	{
		entries.Add(key, new NameReference(value));
	}
	public void Add(string key, string value)
	{
		entries.Add(new NameReference(key), new NameReference(value));
	}
	/// <summary>
	/// Replaces NamedReference2 keys and values with whatever registry.Resolve returns for their
	/// names and source spans. Every resolution is collected before the map is touched, so entries
	/// does not change while its enumerator is live.
	/// </summary>
	internal override void VisitTarget(ItemRegistry2 registry)
	{
		System.Collections.Generic.Dictionary<TreeNode, TreeNode> resolvedKeys = null;
		System.Collections.Generic.Dictionary<TreeNode, TreeNode> resolvedValues = null;
		using (System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TreeNode, TreeNode>> enumerator = entries.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				System.Collections.Generic.KeyValuePair<TreeNode, TreeNode> pair = enumerator.Current;
				if (pair.Key is NamedReference2)
				{
					if (resolvedKeys == null)
					{
						resolvedKeys = new System.Collections.Generic.Dictionary<TreeNode, TreeNode>();
					}
					resolvedKeys.Add(pair.Key, registry.Resolve(pair.Key.Name(), true, pair.Key.Start(), pair.Key.End()));
				}
				if (!(pair.Value is NamedReference2))
				{
					continue;
				}
				if (resolvedValues == null)
				{
					resolvedValues = new System.Collections.Generic.Dictionary<TreeNode, TreeNode>();
				}
				// The resolved value is recorded under the original key, because at this point the
				// map is still keyed that way.
				resolvedValues.Add(pair.Key, registry.Resolve(pair.Value.Name(), true, pair.Value.Start(), pair.Value.End()));
			}
		}
		TreeNode value;
		// Values must be replaced before keys are moved. The key pass then reads the already
		// resolved value with Get(pair.Key), so a pair whose key and value are both named ends up
		// as resolved key → resolved value. If keys moved first, these old keys would no longer be
		// found.
		if (resolvedValues != null)
		{
			foreach (System.Collections.Generic.KeyValuePair<TreeNode, TreeNode> pair in resolvedValues)
			{
				entries.Set(pair.Key, pair.Value);
			}
		}
		if (resolvedKeys == null)
		{
			return;
		}
		foreach (System.Collections.Generic.KeyValuePair<TreeNode, TreeNode> pair in resolvedKeys)
		{
			// Moving an entry to a new key takes three steps: fetch its value, remove the old key,
			// and add the value under the resolved key.
			value = entries.Get(pair.Key);
			entries.Remove(pair.Key);
			entries.Add(pair.Value, value);
		}
	}
	public override void VisitSource(ISourceVisitor visitor)
	{
		visitor.Visit(this);
	}
	/// <summary>
	/// Two objects are equal when they are the same kind, have the same number of pairs, and each
	/// key here maps in the other to a value that TreeNode.AreEqual accepts. Enumeration order and
	/// metadata play no part.
	/// </summary>
	public override bool Equals(object obj)
	{
		JsonObject2 other = obj as JsonObject2;
		if (other == null || !MatchesKind(other) || entries.GetCount() != other.entries.GetCount())
		{
			return false;
		}
		using (System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TreeNode, TreeNode>> enumerator = entries.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				System.Collections.Generic.KeyValuePair<TreeNode, TreeNode> pair = enumerator.Current;
				TreeNode otherValue;
				if (!other.entries.TryGetValue(pair.Key, out otherValue) || !TreeNode.AreEqual(pair.Value, otherValue))
				{
					return false;
				}
			}
		}
		return true;
	}
	public override int GetHashCode()
	{
		int hash = base.GetHashCode();
		// Pair hashes are summed, so two equal maps hash alike whatever order they enumerate in.
		int entriesHash = 0;
		using (System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TreeNode, TreeNode>> enumerator = entries.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				System.Collections.Generic.KeyValuePair<TreeNode, TreeNode> pair = enumerator.Current;
				entriesHash = unchecked(entriesHash + TreeNode.Combine(TreeNode.HashOf(pair.Key), TreeNode.HashOf(pair.Value)));
			}
		}
		hash = TreeNode.Combine(hash, entriesHash);
		return hash;
	}
	public override System.Collections.Generic.IEnumerable<TreeNode> GetChildren()
	{
		// Children come from a KeyValueFlattenEnumerator bound to this object, not from entries
		// directly.
		return new KeyValueFlattenEnumerator(-2)
		{
			owner = this
		};
	}
	public override string ToString()
	{
		// Each pair is written as the opening text, the key, the separator text, the value and the
		// closing text. The separator is also placed between pairs once the builder is longer than
		// two characters.
		System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable4.Get(-661702912));
		using (System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TreeNode, TreeNode>> enumerator = entries.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				System.Collections.Generic.KeyValuePair<TreeNode, TreeNode> pair = enumerator.Current;
				if (builder.Length > 2)
				{
					builder.Append(StringTable4.Get(-662455253));
				}
				builder.Append(StringTable4.Get(-661702912)).Append((object)pair.Key).Append(StringTable4.Get(-662455253))
					.Append((object)pair.Value)
					.Append(StringTable4.Get(-661957567));
			}
		}
		builder.Append(StringTable4.Get(-661957567));
		return builder.ToString();
	}
	/// <summary>
	/// Enumeration runs over the live map itself, not over a copy.
	/// </summary>
	public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<TreeNode, TreeNode>> GetEnumerator()
	{
		return entries.GetEnumerator();
	}
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
