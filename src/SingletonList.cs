/*
 * Exposes one item as a fixed, read-only list through every list and collection interface. All are
 * implemented explicitly, so callers reach members only through an interface reference. Every
 * mutating member throws NotSupportedException, and indexing accepts only index 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class SingletonList<T> : IEnumerable, ICollection, IList, IEnumerable<T>, IReadOnlyCollection<T>, IReadOnlyList<T>, ICollection<T>, IList<T>
{
    readonly T _item;

    public SingletonList(T item)
    {
        _item = item;
    }

    IEnumerator IEnumerable.GetEnumerator() => new Enumerator(_item);

    int ICollection.Count => 1;

    bool ICollection.IsSynchronized => false;

    object ICollection.SyncRoot => this;

    void ICollection.CopyTo(Array array, int index)
    {
        // Writes the single item at index with no count check; only the array's own bounds checks
        // apply.
        array.SetValue(_item, index);
    }

    object IList.this[int index]
    {
        get
        {
            // Any index other than 0 throws IndexOutOfRangeException, in each of the three
            // indexers.
            if (index != 0)
                throw new IndexOutOfRangeException();
            return _item;
        }
        set => throw new NotSupportedException();
    }

    bool IList.IsFixedSize => true;

    bool IList.IsReadOnly => true;

    int IList.Add(object value) => throw new NotSupportedException();

    void IList.Clear() => throw new NotSupportedException();

    /// <summary>
    /// The cast to T throws if value is not a T, for example null when T is a non-nullable value
    /// type, rather than returning false.
    /// </summary>
    bool IList.Contains(object value) => EqualityComparer<T>.Default.Equals(_item, (T)value);

    int IList.IndexOf(object value) => EqualityComparer<T>.Default.Equals(_item, (T)value) ? 0 : -1;

    void IList.Insert(int index, object value) => throw new NotSupportedException();

    void IList.Remove(object value) => throw new NotSupportedException();

    void IList.RemoveAt(int index) => throw new NotSupportedException();

    /// <summary>
    /// Each call returns a new enumerator, so separate enumerations do not share a position.
    /// </summary>
    IEnumerator<T> IEnumerable<T>.GetEnumerator() => new Enumerator(_item);

    int IReadOnlyCollection<T>.Count => 1;

    T IReadOnlyList<T>.this[int index]
    {
        get
        {
            if (index != 0)
                throw new IndexOutOfRangeException();
            return _item;
        }
    }

    int ICollection<T>.Count => 1;

    bool ICollection<T>.IsReadOnly => true;

    void ICollection<T>.Add(T item) => throw new NotSupportedException();

    void ICollection<T>.Clear() => throw new NotSupportedException();

    bool ICollection<T>.Contains(T item) => EqualityComparer<T>.Default.Equals(_item, item);

    void ICollection<T>.CopyTo(T[] array, int arrayIndex)
    {
        array[arrayIndex] = _item;
    }

    bool ICollection<T>.Remove(T item) => throw new NotSupportedException();

    T IList<T>.this[int index]
    {
        get
        {
            if (index != 0)
                throw new IndexOutOfRangeException();
            return _item;
        }
        set => throw new NotSupportedException();
    }

    int IList<T>.IndexOf(T item) => EqualityComparer<T>.Default.Equals(_item, item) ? 0 : -1;

    void IList<T>.Insert(int index, T item) => throw new NotSupportedException();

    void IList<T>.RemoveAt(int index) => throw new NotSupportedException();

    /// <summary>
    /// Yields the item exactly once: MoveNext returns true on the first call and false afterwards
    /// until Reset. Current returns the item at every position, even before MoveNext or after the
    /// end.
    /// </summary>
    sealed class Enumerator : IDisposable, IEnumerator, IEnumerator<T>
    {
        readonly T _item;
        bool _moved;

        public Enumerator(T item)
        {
            _item = item;
        }

        object IEnumerator.Current => _item;

        T IEnumerator<T>.Current => _item;

        bool IEnumerator.MoveNext()
        {
            if (!_moved)
            {
                _moved = true;
                return true;
            }
            return false;
        }

        void IEnumerator.Reset()
        {
            _moved = false;
        }

        /// <summary>
        /// Holds no resources, so disposal does nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
        }
    }
}
