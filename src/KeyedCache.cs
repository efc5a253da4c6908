/*
 * Keeps named option stores in a case-sensitive map, exported through MEF as the option store
 * provider. NewStore and GetDefaultStore build stores without registering them; CreateStore
 * registers a store on first request and returns that same instance afterward.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

[Export(typeof(IOptionStoreProvider))]
sealed class KeyedCache : IOptionStoreProvider
{
    private Dictionary<string, IOptionStore> _pm = new Dictionary<string, IOptionStore>(StringComparer.Ordinal);

    public IOptionStore GetDefaultStore() => NewStore(default);

    public IOptionStore NewStore(string name) => new ScopedStore(name);

    /// <summary>
    /// Throws KeyNotFoundException for an unregistered name, whereas OpenStore returns null.
    /// </summary>
    public IOptionStore GetStore(string name) => _pm[name];

    public IOptionStore OpenStore(string name)
    {
        _pm.TryGetValue(name, out var k);
        return k;
    }

    public IOptionStore CreateStore(string name)
    {
        if (!_pm.TryGetValue(name, out var k))
        {
            k = NewStore(name);
            _pm.Add(name, k);
        }

        return k;
    }

    public bool RemoveStore(string name) => _pm.Remove(name);
}
