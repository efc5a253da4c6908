/*
 * Exposes exactly one item through every list and collection interface, and implements each of
 * them explicitly, so it is reached only through an interface reference. Count is always 1, index
 * 0 is the only valid index, and every mutating member throws NotSupportedException. Contains and
 * IndexOf compare through EqualityComparer<T>.Default. Enumeration uses the nested
 * SingleItemEnumerator, which yields the item once and can be reset to yield it again.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A read-only list that contains a single item.
/// </summary>
sealed class SingleItemList<T> :
    IEnumerable,
    ICollection,
    IList,
    IEnumerable<T>,
    IReadOnlyCollection<T>,
    IReadOnlyList<T>,
    ICollection<T>,
    IList<T>
{
    public SingleItemList(T item)
    {
        m_Item = item;
    }

    readonly T m_Item;

    #region Non-generic implementation

    IEnumerator IEnumerable.GetEnumerator()
    {
        // Each call creates a fresh enumerator, so separate or nested loops over the list do not
        // disturb one another.
        return new SingleItemEnumerator(m_Item);
    }

    #endregion

    #region ICollection

    int ICollection.Count => 1;

    bool ICollection.IsSynchronized => false;

    /// <summary>
    /// The list itself serves as the lock object.
    /// </summary>
    object ICollection.SyncRoot => this;

    void ICollection.CopyTo(Array array, int index)
    {
        // Only the slot at index is written, and Array.SetValue does the bounds and element-type
        // checks.
        array.SetValue(m_Item, index);
    }

    #endregion

    #region IList

    object IList.this[int index]
    {
        get
        {
            // Any index other than 0, including a negative one, throws IndexOutOfRangeException.
            if (index != 0)
                throw new IndexOutOfRangeException();
            return m_Item;
        }
#pragma warning disable IDE0022 // Use expression body for method
        set
        {
            throw new NotSupportedException();
        }
#pragma warning restore IDE0022 // Use expression body for method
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
        // The cast to T comes first, so a value that cannot convert to T throws instead of
        // returning false.
        return EqualityComparer<T>.Default.Equals(m_Item, (T)value);
    }

    int IList.IndexOf(object value)
    {
        // A match gives 0, the only index, and anything else gives -1.
        if (!EqualityComparer<T>.Default.Equals(m_Item, (T)value))
            return -1;
        return 0;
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

    #endregion

    #region Generic implementation

    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        return new SingleItemEnumerator(m_Item);
    }

    #endregion

    #region IReadOnlyCollection<T>

    int IReadOnlyCollection<T>.Count => 1;

    #endregion

    #region IReadOnlyList<T>

    T IReadOnlyList<T>.this[int index]
    {
        get
        {
            if (index != 0)
                throw new IndexOutOfRangeException();
            return m_Item;
        }
    }

    #endregion

    #region ICollection<T>

    int ICollection<T>.Count => 1;

    bool ICollection<T>.IsReadOnly => true;

#pragma warning disable IDE0022 // Use expression body for method
    void ICollection<T>.Add(T item)
    {
        throw new NotSupportedException();
    }

    void ICollection<T>.Clear()
    {
        throw new NotSupportedException();
    }
#pragma warning restore IDE0022 // Use expression body for method

    bool ICollection<T>.Contains(T item)
    {
        return EqualityComparer<T>.Default.Equals(m_Item, item);
    }

    void ICollection<T>.CopyTo(T[] array, int arrayIndex)
    {
        // No bounds check is made here; the array indexer throws if arrayIndex is outside the
        // array.
        array[arrayIndex] = m_Item;
    }

    bool ICollection<T>.Remove(T item)
    {
        throw new NotSupportedException();
    }

    #endregion

    #region IList<T>

    T IList<T>.this[int index]
    {
        get
        {
            if (index != 0)
                throw new IndexOutOfRangeException();
            return m_Item;
        }
#pragma warning disable IDE0022 // Use expression body for method
        set
        {
            throw new NotSupportedException();
        }
#pragma warning restore IDE0022 // Use expression body for method
    }

    int IList<T>.IndexOf(T item)
    {
        if (!EqualityComparer<T>.Default.Equals(m_Item, item))
            return -1;
        return 0;
    }

#pragma warning disable IDE0022 // Use expression body for method
    void IList<T>.Insert(int index, T item)
    {
        throw new NotSupportedException();
    }

    void IList<T>.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }
    #endregion

    sealed class SingleItemEnumerator :
        IEnumerator<T>
    {
        public SingleItemEnumerator(T item)
        {
            m_Item = item;
        }

        readonly T m_Item;
        /// <summary>
        /// False until the first MoveNext, which sets it and returns true. Later calls return false
        /// until Reset clears it.
        /// </summary>
        bool m_MoveNext;

        #region Non-generic implementation

        /// <summary>
        /// Returns the item in any position, even before the first MoveNext or after the end.
        /// </summary>
        object IEnumerator.Current => m_Item;

        #endregion

        #region IEnumerator

        bool IEnumerator.MoveNext()
        {
            if (!m_MoveNext)
            {
                m_MoveNext = true;
                return true;
            }

            return false;
        }

        void IEnumerator.Reset()
        {
            // Clearing the flag lets the next MoveNext yield the item again.
            m_MoveNext = false;
        }

        #endregion

        #region Generic implementation

        T IEnumerator<T>.Current => m_Item;

        #endregion

        #region Dispose pattern

        void IDisposable.Dispose()
        {
            // No-op.
        }

        #endregion
    }
}
