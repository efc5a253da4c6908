/*
 * Exposes a List<T> as a read-only view through the generic and non-generic list, collection and
 * read-only interfaces, all implemented explicitly. Reads, counts, searches and copies forward to
 * the wrapped list, and every mutating member throws NotSupportedException. The list is held by
 * reference, so changes its owner makes show through the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;

sealed class ReadOnlyListWrapper2<T> :
    IEnumerable,
    ICollection,
    IList,
    IEnumerable<T>,
    IReadOnlyCollection<T>,
    IReadOnlyList<T>,
    ICollection<T>,
    IList<T>
{
    /// <summary>
    /// Stored by reference and never copied, so the owner of the list can still change what this
    /// view returns.
    /// </summary>
    readonly List<T> m_List;

    /// <summary>
    /// The constructor does not check for null, so a null list fails only on first access.
    /// </summary>
    public ReadOnlyListWrapper2(List<T> list)
    {
        m_List = list;
    }

    IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)m_List).GetEnumerator();

    int ICollection.Count => m_List.Count;

    bool ICollection.IsSynchronized => false;

    /// <summary>
    /// The lock object is the wrapper itself, not the wrapped list.
    /// </summary>
    object ICollection.SyncRoot => this;

    void ICollection.CopyTo(Array array, int index) => ((ICollection)m_List).CopyTo(array, index);

    object IList.this[int index]
    {
        get => m_List[index];
        set => throw new NotSupportedException();
    }

    /// <summary>
    /// The size is reported as fixed because Add, Insert and Remove all throw.
    /// </summary>
    bool IList.IsFixedSize => true;

    bool IList.IsReadOnly => true;

    int IList.Add(object value) => throw new NotSupportedException();

    void IList.Clear() => throw new NotSupportedException();

    bool IList.Contains(object value) => ((IList)m_List).Contains(value);

    int IList.IndexOf(object value) => ((IList)m_List).IndexOf(value);

    void IList.Insert(int index, object value) => throw new NotSupportedException();

    void IList.Remove(object value) => throw new NotSupportedException();

    void IList.RemoveAt(int index) => throw new NotSupportedException();

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => ((IEnumerable<T>)m_List).GetEnumerator();

    int IReadOnlyCollection<T>.Count => m_List.Count;

    T IReadOnlyList<T>.this[int index] => m_List[index];

    int ICollection<T>.Count => m_List.Count;

    bool ICollection<T>.IsReadOnly => true;

    void ICollection<T>.Add(T item) => throw new NotSupportedException();

    void ICollection<T>.Clear() => throw new NotSupportedException();

    bool ICollection<T>.Contains(T item) => m_List.Contains(item);

    void ICollection<T>.CopyTo(T[] array, int arrayIndex) => m_List.CopyTo(array, arrayIndex);

    bool ICollection<T>.Remove(T item) => throw new NotSupportedException();

    T IList<T>.this[int index]
    {
        get => m_List[index];
        set => throw new NotSupportedException();
    }

    int IList<T>.IndexOf(T item) => m_List.IndexOf(item);

    void IList<T>.Insert(int index, T item) => throw new NotSupportedException();

    void IList<T>.RemoveAt(int index) => throw new NotSupportedException();
}
