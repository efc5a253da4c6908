/*
 * A read-only list that always holds exactly one item. All its members are explicit interface
 * implementations, so it is used only through IList, IList<T> or IReadOnlyList<T>. Index 0 returns
 * the item, and any other index throws IndexOutOfRangeException. Every mutating member, indexer
 * setters included, throws NotSupportedException. Contains and IndexOf compare using
 * EqualityComparer<T>.Default, and enumeration yields the item once.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class SingleItemList<T> : IList, IReadOnlyList<T>, IList<T>
{
    private readonly T item;

    public SingleItemList(T item)
    {
        this.item = item;
    }

    IEnumerator IEnumerable.GetEnumerator() => new SingleItemEnumerator(item);

    int ICollection.Count => 1;

    bool ICollection.IsSynchronized => false;

    /// <summary>
    /// The list itself serves as the lock object.
    /// </summary>
    object ICollection.SyncRoot => this;

    void ICollection.CopyTo(Array array, int index)
    {
        // Only the slot at index is written; Array.SetValue throws if index is outside the array
        // or the item does not fit its element type.
        array.SetValue(item, index);
    }

    object? IList.this[int index]
    {
        get
        {
            if (index != 0)
                throw new IndexOutOfRangeException();
            return item;
        }
        // The setter throws even for index 0.
        set => throw new NotSupportedException();
    }

    bool IList.IsFixedSize => true;

    bool IList.IsReadOnly => true;

    int IList.Add(object? value) => throw new NotSupportedException();

    void IList.Clear() => throw new NotSupportedException();

    /// <summary>
    /// The cast throws InvalidCastException when value is not a T; for a non-nullable value type it
    /// throws on null instead of returning false.
    /// </summary>
    bool IList.Contains(object? value) => EqualityComparer<T>.Default.Equals(item, (T)value!);

    int IList.IndexOf(object? value) => EqualityComparer<T>.Default.Equals(item, (T)value!) ? 0 : -1;

    void IList.Insert(int index, object? value) => throw new NotSupportedException();

    void IList.Remove(object? value) => throw new NotSupportedException();

    void IList.RemoveAt(int index) => throw new NotSupportedException();

    IEnumerator<T> IEnumerable<T>.GetEnumerator() => new SingleItemEnumerator(item);

    int IReadOnlyCollection<T>.Count => 1;

    T IReadOnlyList<T>.this[int index]
    {
        get
        {
            if (index != 0)
                throw new IndexOutOfRangeException();
            return item;
        }
    }

    int ICollection<T>.Count => 1;

    bool ICollection<T>.IsReadOnly => true;

    void ICollection<T>.Add(T value) => throw new NotSupportedException();

    void ICollection<T>.Clear() => throw new NotSupportedException();

    bool ICollection<T>.Contains(T value) => EqualityComparer<T>.Default.Equals(item, value);

    void ICollection<T>.CopyTo(T[] array, int arrayIndex)
    {
        // Only arrayIndex is written, and an out-of-range index throws from the array access.
        array[arrayIndex] = item;
    }

    bool ICollection<T>.Remove(T value) => throw new NotSupportedException();

    T IList<T>.this[int index]
    {
        get
        {
            if (index != 0)
                throw new IndexOutOfRangeException();
            return item;
        }
        set => throw new NotSupportedException();
    }

    int IList<T>.IndexOf(T value) => EqualityComparer<T>.Default.Equals(item, value) ? 0 : -1;

    void IList<T>.Insert(int index, T value) => throw new NotSupportedException();

    void IList<T>.RemoveAt(int index) => throw new NotSupportedException();

    private sealed class SingleItemEnumerator : IEnumerator<T>
    {
        private readonly T item;
        /// <summary>
        /// Set by the first MoveNext so a second call returns false; Reset clears it so the item
        /// can be yielded again.
        /// </summary>
        private bool moved;

        public SingleItemEnumerator(T item)
        {
            this.item = item;
        }

        /// <summary>
        /// Current returns the item even before MoveNext or after the end, instead of throwing.
        /// </summary>
        object? IEnumerator.Current => item;

        T IEnumerator<T>.Current => item;

        bool IEnumerator.MoveNext()
        {
            if (!moved)
            {
                moved = true;
                return true;
            }
            return false;
        }

        void IEnumerator.Reset()
        {
            moved = false;
        }

        void IDisposable.Dispose()
        {
        }
    }
}
