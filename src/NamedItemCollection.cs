/*
 * Holds SceneNode items in a name-keyed collection, keyed by each item's cached path, and exposes
 * them by index, by name and through the non-generic IList. Adding an item stamps the collection's
 * ArchiveSource on it as both owner and sink, and throws OwnershipException for an item that
 * already has an owner. Removing or clearing resets the owner to null. The IList members check
 * that a value is a SceneNode before passing it to the typed methods, and IList.IndexOf and
 * IList.Insert throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

sealed class NamedItemCollection : NameObjectCollectionBase, IList, ICollection, IEnumerable, IItemList, IEnumerable<SceneNode>
{
    readonly ArchiveSource _Owner;

    /// <summary>
    /// Keys compare ordinally, so paths that differ only in case are separate entries.
    /// </summary>
    public NamedItemCollection(ArchiveSource owner) :
        base(StringComparer.Ordinal)
    {
        _Owner = owner;
    }

    public SceneNode this[int index]
    {
        get => BaseGet(index) as SceneNode;
        set => BaseSet(index, value);
    }

    public SceneNode FindByName(string name) => BaseGet(name) as SceneNode;

    public void SetByName(string name, SceneNode item) => BaseSet(name, item);

    public ArchiveSource GetOwner() => _Owner;

    public bool IsSynchronized => false;

    public object SyncRoot => this;

    bool IList.IsReadOnly => false;

    bool IList.IsFixedSize => false;

    object IList.this[int index]
    {
        get => BaseGet(index);
        set
        {
            EnsureItem(value);
            BaseSet(index, value);
        }
    }

    public void AddItem(SceneNode item)
    {
        if (item == null)
            throw new ArgumentNullException(StringTable4.GetString(-661695013));

        AttachOwner(item);
        // BaseAdd does not reject a repeated key, so a second item with the same cached path is
        // stored as well and name lookups return the first one.
        BaseAdd(item.GetCachedPath(), item);
    }

    public void Clear()
    {
        // This loop uses the value enumerator below, and owners are reset before BaseClear drops
        // the entries.
        foreach (SceneNode item in this)
            DetachOwner(item);
        BaseClear();
    }

    public bool ContainsItem(SceneNode item) => ContainsName(item.GetCachedPath());

    /// <summary>
    /// BaseGet returns null both for a missing key and for a stored null, so either case counts as
    /// absent.
    /// </summary>
    public bool ContainsName(string name) => BaseGet(name) != null;

    public SceneNode FindEntry(string name) => FindByName(name);

    /// <summary>
    /// Type.Delimiter is '.', so scope "A" and name "B" look up the key "A.B".
    /// </summary>
    public SceneNode FindByPath(string scope, string name) => FindEntry(scope + Type.Delimiter.ToString() + name);

    public int IndexOfItem(SceneNode item)
    {
        var keys = BaseGetAllKeys();
        // The match is on the item's cached path in the key array, not on the item reference.
        return Array.IndexOf(keys, item.GetCachedPath(), 0, keys.Length);
    }

    public void RemoveItem(SceneNode item)
    {
        BaseRemove(item.GetCachedPath());
        DetachOwner(item);
    }

    public void RemoveAt(int index)
    {
        var item = this[index];
        RemoveItem(item);
        DetachOwner(item);
    }

    public void CopyTo(Array array, int index) => BaseGetAllValues().CopyTo(array, index);

    /// <summary>
    /// The base enumerator walks keys; this one walks the stored values instead.
    /// </summary>
    public new IEnumerator GetEnumerator() => BaseGetAllValues().GetEnumerator();

    public void AcceptVisitor(IVisitor2 visitor) => visitor.VisitNamedItems(this);

    void EnsureItem(object value)
    {
        if (!(value is SceneNode))
            throw new ArgumentException();
    }

    int IList.Add(object value)
    {
        EnsureItem(value);
        AddItem(value as SceneNode);
        return 0;
    }

    bool IList.Contains(object value)
    {
        EnsureItem(value);
        return ContainsItem(value as SceneNode);
    }

    int IList.IndexOf(object value) => throw new NotSupportedException();

    void IList.Insert(int index, object value) => throw new NotSupportedException();

    void IList.Remove(object value)
    {
        EnsureItem(value);
        RemoveItem(value as SceneNode);
    }

    void DetachOwner(ScopedItem item) => item.SetOwner(null);

    void AttachOwner(ScopedItem item)
    {
        if (item.GetOwner() != null)
            throw new OwnershipException(StringTable4.GetString(-661691058));

        item.SetOwner(_Owner);
        item.SetSink(_Owner);
    }

    /// <summary>
    /// Each stored value is cast, so the typed enumerator yields SceneNode items.
    /// </summary>
    IEnumerator<SceneNode> IEnumerable<SceneNode>.GetEnumerator() => BaseGetAllValues().Cast<SceneNode>().GetEnumerator();
}
