#nullable enable
using System;
using System.Collections.Generic;

/// <summary>
/// A named collection of named items, one of which may be the current one: ItemNameDialog names
/// it (or a new one), renames it or removes it. A name must hold more than blanks and must not be
/// held by another item of the collection (compared ignoring case).
/// </summary>
internal sealed class ItemCollection4 : INameHolder
{
    readonly List<EditableItem> m_Items = new List<EditableItem>();
    string m_Name;
    EditableItem? m_Current;

    public ItemCollection4(string name)
    {
        m_Name = name ?? throw new ArgumentNullException(nameof(name));
    }

    public IReadOnlyList<EditableItem> Items => m_Items;

    /// <summary>
    /// The item that Assign replaces or removes; null to add a new one.
    /// </summary>
    public EditableItem? Current
    {
        get => m_Current;
        set
        {
            if (value != null && !m_Items.Contains(value))
                throw new ArgumentException("The item is not in the collection.", nameof(value));
            m_Current = value;
        }
    }

    public void Add(EditableItem item)
    {
        m_Items.Add(item);
    }

    public INameHolder GetDescriptor() => this;

    public string GetName() => m_Name;

    public string SetName(string name)
    {
        m_Name = name;
        return m_Name;
    }

    /// <summary>
    /// The item that the name gives, or null where the name is blank or taken by another item.
    /// </summary>
    public EditableItem? Resolve(string name)
    {
        if (name == null || name.Trim().Length == 0)
            return null;
        name = name.Trim();
        foreach (EditableItem item in m_Items)
        {
            if (item != m_Current && string.Equals(item.GetText(), name, StringComparison.OrdinalIgnoreCase))
                return null;
        }
        return new EditableItem(name);
    }

    /// <summary>
    /// Puts the item in the place of the current one (or adds it), and makes it current.
    /// </summary>
    public void Assign(EditableItem item)
    {
        int index = m_Current == null ? -1 : m_Items.IndexOf(m_Current);
        if (index < 0)
            m_Items.Add(item);
        else
            m_Items[index] = item;
        m_Current = item;
    }

    /// <summary>
    /// Removes the current item.
    /// </summary>
    public void Assign()
    {
        if (m_Current != null)
            m_Items.Remove(m_Current);
        m_Current = null;
    }
}
