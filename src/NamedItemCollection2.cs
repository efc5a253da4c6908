/*
 * Holds ScopedItem objects in an ordered collection keyed by each item's cached path, and ties
 * every item added through AddItem to the owning ArchiveSource. Adding sets the item's Container
 * to that owner and refuses any item whose Container is already set; removing or clearing sets
 * Container back to null, so the item can join another collection. The non-generic IList members
 * check the argument type and pass it to the typed operations, except IndexOf and Insert, which
 * throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using _ = System.Collections.Specialized.NameObjectCollectionBase;

internal sealed class NamedItemCollection2 :
    _,
    IList,
    IItemList,
    IEnumerable<ScopedItem>
{
    /// <summary>
    /// Keys are compared ordinally, so two paths that differ only in letter case are separate
    /// names.
    /// </summary>
    public NamedItemCollection2(ArchiveSource container)
        : base(StringComparer.Ordinal)
    {
        m_Container = container;
    }

    public ScopedItem this[int index]
    {
        get => BaseGet(index) as ScopedItem;
        set => BaseSet(index, value);
    }

    public ScopedItem ItemByName(string name) => BaseGet(name) as ScopedItem;

    public void SetItemByName(string name, ScopedItem value) => BaseSet(name, value);

    public ArchiveSource GetOwner() => m_Container;

    #region ICollection

    public bool IsSynchronized => false;

    public object SyncRoot => this;

    #endregion

    #region IList

    bool IList.IsReadOnly => false;
    bool IList.IsFixedSize => false;
    /// <summary>
    /// Setting by index only checks the type; it does not run the ownership check or set Container
    /// as AddItem does.
    /// </summary>
    object IList.this[int index] { get => BaseGet(index); set { AssertItem(value); BaseSet(index, value); } }

    #endregion

    #region Operations

    public void AddItem(ScopedItem value)
    {
        if (value is null)
            throw new ArgumentNullException(nameof(value));

        // Must run before BaseAdd: it throws OwnershipException for an item that already has a
        // Container, and otherwise claims the item for this collection's owner.
        AssertNotInContainer(value);

        BaseAdd(value.GetCachedPath(), value);
    }

    public void Clear()
    {
        // Each item is detached before BaseClear, because after clearing the values can no longer
        // be reached.
        foreach (ScopedItem value in this)
            OnDelisted(value);

        BaseClear();
    }

    public bool ContainsItem(ScopedItem value) => ContainsName(value.GetCachedPath());

    /// <summary>
    /// A missing name and a name stored with a null value both give false, since BaseGet returns
    /// null for either.
    /// </summary>
    public bool ContainsName(string name) => BaseGet(name) is not null;

    public int IndexOfItem(ScopedItem value)
    {
        var keys = BaseGetAllKeys();
        // Matches the item's path against a copy of the keys, so it gives the first entry with
        // that name, or -1 if there is none.
        return Array.IndexOf(keys, value.GetCachedPath(), 0, keys.Length);
    }

    public void RemoveItem(ScopedItem value)
    {
        BaseRemove(value.GetCachedPath());
        // Container is cleared even when no entry had this path.
        OnDelisted(value);
    }

    public void RemoveAt(int index)
    {
        var proxy = this[index];
        RemoveItem(proxy);
    }

    public void CopyTo(Array array, int index) => BaseGetAllValues().CopyTo(array, index);

    public IEnumerator GetEnumerator() => BaseGetAllValues().GetEnumerator();

    public void Accept(IVisitor2 visitor) => visitor.Visit(this);

    static void AssertItem(object? value)
    {
        if (value is not ScopedItem)
            throw new ArgumentException();
    }

    int IList.Add(object value)
    {
        AssertItem(value);
        AddItem(value as ScopedItem);
        return 0;
    }

    bool IList.Contains(object value)
    {
        AssertItem(value);
        return ContainsItem(value as ScopedItem);
    }

    int IList.IndexOf(object value)
    {
        throw new NotSupportedException();
    }

    void IList.Insert(int index, object value)
    {
        throw new NotSupportedException();
    }

    void IList.Remove(object value)
    {
        AssertItem(value);
        RemoveItem(value as ScopedItem);
    }

    #endregion

    #region Implementation

    void OnDelisted(ScopedItem proxy) => proxy.Container = null;

    void AssertNotInContainer(ScopedItem proxy)
    {
        if (proxy.Container is not null)
        {
            throw new OwnershipException(
                Resources.PklSchemaProxyIsAlreadyContainedInAnotherContainer +
                $": {proxy.GetCachedPath()}");
        }

        proxy.Container = GetOwner();
    }

    /// <summary>
    /// BaseGetAllValues returns an array copy, so changing the collection during enumeration does
    /// not disturb the loop.
    /// </summary>
    IEnumerator<ScopedItem> IEnumerable<ScopedItem>.GetEnumerator() => BaseGetAllValues().Cast<ScopedItem>().GetEnumerator();

    readonly ArchiveSource m_Container;

    #endregion
}
