/*
 * Read-only list that holds exactly one element and implements every collection interface
 * explicitly, so its members are reached only through an interface reference. Count is 1, index 0
 * is the only valid index, and each mutating member throws NotSupportedException.
 */
using System.Collections;
using System.Collections.Generic;

sealed class SingleItemList<T> : IEnumerable, ICollection, IList, IEnumerable<T>, IReadOnlyCollection<T>, IReadOnlyList<T>, ICollection<T>, IList<T>
{
    readonly T _value;

    public SingleItemList(T value)
    {
        _value = value;
    }

    #region IEnumerable

    IEnumerator IEnumerable.GetEnumerator() => new SingleItemEnumerator(_value);

    #endregion

    #region ICollection

    int ICollection.Count => 1;

    /// <summary>
    /// Reports itself as unsynchronized, and SyncRoot hands back the list itself for callers that
    /// lock on it.
    /// </summary>
    bool ICollection.IsSynchronized => default;

    object ICollection.SyncRoot => this;

    /// <summary>
    /// Writes the single element at index, and Array.SetValue throws if that index is out of range
    /// or the element does not fit the array type.
    /// </summary>
    void ICollection.CopyTo(System.Array array, int index) => array.SetValue(_value, index);

    #endregion

    #region IList

    object IList.this[int index]
    {
        get
        {
            // Any index other than 0, negative ones included, throws.
            if (index != 0)
                throw new System.IndexOutOfRangeException();

            return _value;
        }

        set => throw new System.NotSupportedException();
    }

    bool IList.IsFixedSize => true;

    bool IList.IsReadOnly => true;

    int IList.Add(object value) => throw new System.NotSupportedException();

    void IList.Clear() => throw new System.NotSupportedException();

    /// <summary>
    /// The cast to T throws when value is not a T, and a null value also throws when T is a
    /// non-nullable value type.
    /// </summary>
    bool IList.Contains(object value) => EqualityComparer<T>.Default.Equals(_value, (T)value);

    /// <summary>
    /// Returns 0 on a match and -1 otherwise.
    /// </summary>
    int IList.IndexOf(object value) => EqualityComparer<T>.Default.Equals(_value, (T)value) ? 0 : -1;

    void IList.Insert(int index, object value) => throw new System.NotSupportedException();

    void IList.Remove(object value) => throw new System.NotSupportedException();

    void IList.RemoveAt(int index) => throw new System.NotSupportedException();

    #endregion

    #region IEnumerable<T>

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => new SingleItemEnumerator(_value);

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
                throw new System.IndexOutOfRangeException();

            return _value;
        }
    }

    #endregion

    #region ICollection<T>

    int ICollection<T>.Count => 1;

    bool ICollection<T>.IsReadOnly => true;

    void ICollection<T>.Add(T value) => throw new System.NotSupportedException();

    void ICollection<T>.Clear() => throw new System.NotSupportedException();

    bool ICollection<T>.Contains(T value) => EqualityComparer<T>.Default.Equals(_value, value);

    /// <summary>
    /// Only arrayIndex is written, so the array needs room at that position or the indexer throws.
    /// </summary>
    void ICollection<T>.CopyTo(T[] array, int arrayIndex) => array[arrayIndex] = _value;

    bool ICollection<T>.Remove(T value) => throw new System.NotSupportedException();

    #endregion

    #region IList<T>

    T IList<T>.this[int index]
    {
        get
        {
            if (index != 0)
                throw new System.IndexOutOfRangeException();

            return _value;
        }

        set => throw new System.NotSupportedException();
    }

    int IList<T>.IndexOf(T value) => EqualityComparer<T>.Default.Equals(_value, value) ? 0 : -1;

    void IList<T>.Insert(int index, T value) => throw new System.NotSupportedException();

    void IList<T>.RemoveAt(int index) => throw new System.NotSupportedException();

    #endregion

    sealed class SingleItemEnumerator : System.IDisposable, IEnumerator, IEnumerator<T>
    {
        private readonly T _value;
        /// <summary>
        /// Stays false until the first MoveNext, so each new enumerator starts before the element.
        /// </summary>
        bool _isFirst;

        public SingleItemEnumerator(T value)
        {
            _value = value;
        }

        /// <summary>
        /// Returns the value even before MoveNext or after the end, instead of throwing.
        /// </summary>
        object IEnumerator.Current => _value;

        T IEnumerator<T>.Current => _value;

        /// <summary>
        /// The first call moves onto the element and returns true, and later calls return false
        /// until Reset.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            if (!_isFirst)
            {
                _isFirst = true;
                return true;
            }

            return false;
        }

        void IEnumerator.Reset() => _isFirst = false;

        void System.IDisposable.Dispose()
        {
        }
    }
}
