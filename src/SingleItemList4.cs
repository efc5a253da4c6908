/*
 * Read-only list that always holds exactly one element. It exposes that element through the
 * generic and non-generic list, collection and read-only interfaces. Every member is an explicit
 * interface implementation, so callers reach it only through one of those interface types. Members
 * that would change the contents throw NotSupportedException. Indexers accept only 0. Enumeration
 * uses a nested enumerator that yields the stored value once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class SingleItemList4<T> : IEnumerable, ICollection, IList,
                                           IEnumerable<T>, IReadOnlyCollection<T>,
                                           IReadOnlyList<T>, ICollection<T>, IList<T>
{
    /// <summary>
    /// The only element; set once in the constructor and never replaced.
    /// </summary>
    private readonly T _value;

    public SingleItemList4(T value)
    {
        _value = value;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return new SingleItemEnumerator(_value);
    }

    int ICollection.Count => 1;

    bool ICollection.IsSynchronized => false;

    /// <summary>
    /// The instance itself serves as the lock object, since there is no separate backing store.
    /// </summary>
    object ICollection.SyncRoot => this;

    void ICollection.CopyTo(Array array, int index)
    {
        // Writes the single element at index with no own checks, leaving Array.SetValue to reject
        // an index outside the array or an element of the wrong type.
        array.SetValue(_value, index);
    }

    object IList.this[int index]
    {
        get
        {
            // Index 0 is the only valid position; any other value, negative ones included, throws
            // IndexOutOfRangeException.
            if (index != 0)
                throw new IndexOutOfRangeException();
            return _value;
        }
        set => throw new NotSupportedException();
    }

    bool IList.IsFixedSize => true;

    bool IList.IsReadOnly => true;

    int IList.Add(object value)
    {
        throw new NotSupportedException();
    }

    void IList.Clear()
    {
        throw new NotSupportedException();
    }

    bool IList.Contains(object value)
    {
        // The cast runs before comparing, so a value of an unrelated type throws instead of
        // returning false.
        return EqualityComparer<T>.Default.Equals(_value, (T)value);
    }

    int IList.IndexOf(object value)
    {
        // Returns 0 when the value equals the stored element, otherwise -1, because 0 is the only
        // position.
        return EqualityComparer<T>.Default.Equals(_value, (T)value) ? 0 : -1;
    }

    void IList.Insert(int index, object value)
    {
        throw new NotSupportedException();
    }

    void IList.Remove(object value)
    {
        throw new NotSupportedException();
    }

    void IList.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        return new SingleItemEnumerator(_value);
    }

    int IReadOnlyCollection<T>.Count => 1;

    T IReadOnlyList<T>.this[int index]
    {
        get
        {
            if (index != 0)
                throw new IndexOutOfRangeException();
            return _value;
        }
    }

    int ICollection<T>.Count => 1;

    bool ICollection<T>.IsReadOnly => true;

    void ICollection<T>.Add(T value)
    {
        throw new NotSupportedException();
    }

    void ICollection<T>.Clear()
    {
        throw new NotSupportedException();
    }

    bool ICollection<T>.Contains(T value)
    {
        return EqualityComparer<T>.Default.Equals(_value, value);
    }

    void ICollection<T>.CopyTo(T[] array, int arrayIndex)
    {
        array[arrayIndex] = _value;
    }

    bool ICollection<T>.Remove(T value)
    {
        throw new NotSupportedException();
    }

    T IList<T>.this[int index]
    {
        get
        {
            if (index != 0)
                throw new IndexOutOfRangeException();
            return _value;
        }
        set => throw new NotSupportedException();
    }

    int IList<T>.IndexOf(T value)
    {
        return EqualityComparer<T>.Default.Equals(_value, value) ? 0 : -1;
    }

    void IList<T>.Insert(int index, T value)
    {
        throw new NotSupportedException();
    }

    void IList<T>.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }

    #region Enumerator

    private sealed class SingleItemEnumerator
        : IDisposable, IEnumerator, IEnumerator<T>
    {
        private readonly T _value;
        /// <summary>
        /// Records whether MoveNext has already moved onto the single element.
        /// </summary>
        private bool _returned;

        public SingleItemEnumerator(T value)
        {
            _value = value;
        }

        /// <summary>
        /// Current returns the value whatever the position, even before the first MoveNext or after
        /// the end.
        /// </summary>
        object IEnumerator.Current => _value;

        T IEnumerator<T>.Current => _value;

        bool IEnumerator.MoveNext()
        {
            // The first call sets the flag and returns true; every later call returns false until
            // Reset.
            if (_returned)
                return false;
            return _returned = true;
        }

        void IEnumerator.Reset()
        {
            // Clearing the flag lets the next MoveNext yield the element again.
            _returned = false;
        }

        /// <summary>
        /// Nothing to release; the enumerator holds only the value and a flag.
        /// </summary>
        void IDisposable.Dispose()
        {
        }
    }

    #endregion
}
