using System;
using System.Collections.Generic;

/// <summary>
/// A named option store that KeyedCache hands out: values by ordinal name; while disabled it
/// answers as empty.
/// </summary>
sealed class ScopedStore : IOptionStore
{
    readonly Dictionary<string, object> m_Values = new Dictionary<string, object>(StringComparer.Ordinal);
    bool m_Enabled = true;

    public ScopedStore(string name)
    {
        Name = name;
    }

    public string Name { get; }

    public void SetEnabled(bool enabled) => m_Enabled = enabled;

    public void Clear() => m_Values.Clear();

    public T GetValue<T>(string name)
    {
        if (!TryGetValue<T>(name, out var value))
            throw new KeyNotFoundException(name);
        return value;
    }

    public bool TryGetValue<T>(string name, out T value)
    {
        if (m_Enabled && m_Values.TryGetValue(name, out var v) && v is T t)
        {
            value = t;
            return true;
        }

        value = default!;
        return false;
    }

    public void SetValue(string name, object value) => m_Values[name] = value;

    public bool Remove(string name) => m_Values.Remove(name);
}
