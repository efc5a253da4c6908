using System;
using System.Collections.Concurrent;

/// <summary>
/// A Lisp symbol. Interned symbols are one instance per name, so they compare by reference;
/// created symbols are new each time.
/// </summary>
sealed class Symbol
{
	static readonly ConcurrentDictionary<string, Symbol> Interned = new ConcurrentDictionary<string, Symbol>(StringComparer.Ordinal);

	readonly string m_Name;

	Symbol(string name)
	{
		m_Name = name ?? throw new ArgumentNullException(nameof(name));
	}

	public static Symbol Intern(string name) => Interned.GetOrAdd(name, n => new Symbol(n));

	public static Symbol Create(string name) => new Symbol(name);

	public string GetName() => m_Name;

	public override string ToString() => m_Name;
}
