/*
 * Presents one value as a read-only, fixed-size list through the generic, non-generic and
 * read-only list interfaces. All members are implemented explicitly, so callers reach them only
 * through an interface. Index 0 returns the item, any other index throws IndexOutOfRangeException,
 * and every mutator throws NotSupportedException. Enumeration uses the nested enumerator, which
 * yields the item once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

sealed class SingletonList<T0>(T0 Item) : IList, IList<T0>, IReadOnlyList<T0>
{
    IEnumerator IEnumerable.GetEnumerator()
    {
        return new SingletonEnumerator(Item);
    }

    int ICollection.Count => 1;

    bool ICollection.IsSynchronized => false;

    /// <summary>
    /// The list itself serves as the lock object.
    /// </summary>
    object ICollection.SyncRoot => this;

    /// <summary>
    /// Writes the single item at index, so the array needs room at that position.
    /// </summary>
    void ICollection.CopyTo(Array array, int index) => array.SetValue(Item, index);

    object IList.this[int index]
    {
        get
        {
            if (index != 0)
                throw new IndexOutOfRangeException();
            return Item;
        }
        set => throw new NotSupportedException();
    }

    bool IList.IsFixedSize => true;

    bool IList.IsReadOnly => true;

    int IList.Add(object value) => throw new NotSupportedException();

    void IList.Clear() => throw new NotSupportedException();

    /// <summary>
    /// The object is cast to T0 and then compared with the default equality comparer.
    /// </summary>
    bool IList.Contains(object value) => EqualityComparer<T0>.Default.Equals(Item, (T0)value);

    int IList.IndexOf(object value) => EqualityComparer<T0>.Default.Equals(Item, (T0)value) ? 0 : -1;

    void IList.Insert(int index, object value) => throw new NotSupportedException();

    void IList.Remove(object value) => throw new NotSupportedException();

    void IList.RemoveAt(int index) => throw new NotSupportedException();

    IEnumerator<T0> IEnumerable<T0>.GetEnumerator() => new SingletonEnumerator(Item);

    int IReadOnlyCollection<T0>.Count => 1;

    T0 IReadOnlyList<T0>.this[int index]
    {
        get
        {
            if (index != 0)
                throw new IndexOutOfRangeException();
            return Item;
        }
    }

    int ICollection<T0>.Count => 1;

    bool ICollection<T0>.IsReadOnly => true;

    void ICollection<T0>.Add(T0 item) => throw new NotSupportedException();

    void ICollection<T0>.Clear() => throw new NotSupportedException();

    bool ICollection<T0>.Contains(T0 item) => EqualityComparer<T0>.Default.Equals(Item, item);

    /// <summary>
    /// Writes the single item at arrayIndex; no other slots of the array are touched.
    /// </summary>
    void ICollection<T0>.CopyTo(T0[] array, int arrayIndex) => array[arrayIndex] = Item;

    bool ICollection<T0>.Remove(T0 item) => throw new NotSupportedException();

    T0 IList<T0>.this[int index]
    {
        get
        {
            if (index != 0)
                throw new IndexOutOfRangeException();
            return Item;
        }
        set => throw new NotSupportedException();
    }

    int IList<T0>.IndexOf(T0 item) => EqualityComparer<T0>.Default.Equals(Item, item) ? 0 : -1;

    void IList<T0>.Insert(int index, T0 item) => throw new NotSupportedException();

    void IList<T0>.RemoveAt(int index) => throw new NotSupportedException();

    /// <summary>
    /// MoveNext returns true once and false afterward, and Reset allows one more pass. Current
    /// returns the item whatever the position, even before MoveNext.
    /// </summary>
    sealed class SingletonEnumerator(T0 Current) : IEnumerator<T0>
    {
        readonly T0 value = Current;

        bool next = false;

        object IEnumerator.Current => value;

        T0 IEnumerator<T0>.Current => value;

        bool IEnumerator.MoveNext()
        {
            if (!next)
            {
                next = true;
                return true;
            }
            return false;
        }

        void IEnumerator.Reset() => next = false;

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        void IDisposable.Dispose() { }
    }
}
