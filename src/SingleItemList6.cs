/*
 * Wraps one value as a fixed-size, read-only list exposed through the non-generic and generic
 * collection and list interfaces. Every member is an explicit interface implementation, so the
 * instance is reachable only through one of those interfaces. Reads see the single stored value at
 * index 0, and every mutating member throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections;

#nullable enable

// ReSharper disable EmptyNamespace, ConvertNullableToShortForm, RedundantNameQualifier, RedundantBoolCompare
// ReSharper disable ConditionIsAlwaysTrueOrFalse
internal sealed class SingleItemList6<T> : IEnumerable, ICollection, IList, IEnumerable<T>, IReadOnlyCollection<T>, IReadOnlyList<T>, ICollection<T>, IList<T>
{
    private readonly T Value;

    public SingleItemList6(T item)
    {
        Value = item;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return new SingleItemEnumerator(Value);
    }

    /// <summary>
    /// Count is 1 on every interface, even when the stored value is null or default.
    /// </summary>
    int ICollection.Count => 1;

    bool ICollection.IsSynchronized => false;

    object ICollection.SyncRoot => this;

    /// <summary>
    /// Writes the one value at index. Only the array's own bounds and type checks apply; no length
    /// check is made here.
    /// </summary>
    void ICollection.CopyTo(Array array, int index) => array.SetValue(Value, index);

    object? IList.this[int index]
    {
        // Only index 0 is valid. Any other index, negative ones included, throws
        // IndexOutOfRangeException rather than ArgumentOutOfRangeException.
        get => index == 0 ? Value : throw new IndexOutOfRangeException();
        set => throw new NotSupportedException();
    }

    bool IList.IsFixedSize => true;

    bool IList.IsReadOnly => true;

    int IList.Add(object? value)
    {
        throw new NotSupportedException();
    }

    void IList.Clear()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// The argument is cast to T before comparing, so a value of another type throws
    /// InvalidCastException instead of returning false.
    /// </summary>
    bool IList.Contains(object? value) => EqualityComparer<T>.Default.Equals(Value, (T)value!);

    int IList.IndexOf(object? value) => EqualityComparer<T>.Default.Equals(Value, (T)value!) ? 0 : -1;

    void IList.Insert(int index, object? value)
    {
        throw new NotSupportedException();
    }

    void IList.Remove(object? value)
    {
        throw new NotSupportedException();
    }

    void IList.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Each call creates a fresh enumerator, so separate enumerations do not share progress.
    /// </summary>
    IEnumerator<T> IEnumerable<T>.GetEnumerator()
    {
        return new SingleItemEnumerator(Value);
    }

    int IReadOnlyCollection<T>.Count => 1;

    T IReadOnlyList<T>.this[int index] => index == 0 ? Value : throw new IndexOutOfRangeException();

    int ICollection<T>.Count => 1;

    bool ICollection<T>.IsReadOnly => true;

    void ICollection<T>.Add(T item)
    {
        throw new NotSupportedException();
    }

    void ICollection<T>.Clear()
    {
        throw new NotSupportedException();
    }

    bool ICollection<T>.Contains(T item) => EqualityComparer<T>.Default.Equals(Value, item);

    void ICollection<T>.CopyTo(T[] array, int arrayIndex) => array[arrayIndex] = Value;

    bool ICollection<T>.Remove(T item)
    {
        throw new NotSupportedException();
    }

    T IList<T>.this[int index]
    {
        get => index == 0 ? Value : throw new IndexOutOfRangeException();
        set => throw new NotSupportedException();
    }

    int IList<T>.IndexOf(T item) => EqualityComparer<T>.Default.Equals(Value, item) ? 0 : -1;

    void IList<T>.Insert(int index, T item)
    {
        throw new NotSupportedException();
    }

    void IList<T>.RemoveAt(int index)
    {
        throw new NotSupportedException();
    }

    private sealed class SingleItemEnumerator : IDisposable, IEnumerator, IEnumerator<T>
    {
        private readonly T _value;
        /// <summary>
        /// False until the first MoveNext. That call returns true and later calls return false
        /// until Reset clears the flag, giving exactly one element per pass.
        /// </summary>
        private bool _moved;

        public SingleItemEnumerator(T value)
        {
            _value = value;
        }

        /// <summary>
        /// Current returns the value regardless of position, including before MoveNext or after the
        /// end.
        /// </summary>
        object? IEnumerator.Current => _value;

        T IEnumerator<T>.Current => _value;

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
        /// The enumerator holds no resources, so disposing does nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
        }
    }
}
