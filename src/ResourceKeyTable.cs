using System.Collections.Generic;

/// <summary>
/// The resource keys that MarkupBinaryWriter has met, each with the type name and assembly of its
/// resource.
/// </summary>
internal sealed class ResourceKeyTable
{
	readonly BuildContext _context;
	readonly Dictionary<string, KeyValuePair<string, string>> _entries = new Dictionary<string, KeyValuePair<string, string>>();

	public ResourceKeyTable(BuildContext context)
	{
		_context = context;
	}

	public bool Contains(string key)
	{
		return _entries.ContainsKey(key);
	}

	public void Add(string key, string typeName, string assembly)
	{
		_entries.Add(key, new KeyValuePair<string, string>(typeName, assembly));
	}
}
