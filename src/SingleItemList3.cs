/*
 * Wraps one value as a fixed-size, read-only list of exactly one element, exposed through the
 * generic and non-generic collection interfaces. All members are explicit interface
 * implementations, so they are reachable only through an interface reference. Every count is 1,
 * index 0 is the only valid position, and all mutators throw NotSupportedException. Enumeration
 * goes through a nested enumerator that yields the stored value once.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed class SingleItemList3<
    T
> : IEnumerable, ICollection, IList, IEnumerable<T>, IReadOnlyCollection<T>, IReadOnlyList<T>, ICollection<T>, IList<T> {
    /// <summary>
    /// The single element; it is readonly, so the list never changes after construction.
    /// </summary>
    private readonly T __x;

    public SingleItemList3(T x)
        { __x = x; }

    //
    // Non-modifying.
    //

    IEnumerator IEnumerable.GetEnumerator() {
        return new SingleItemEnumerator(__x);
    }

    int ICollection.Count => 1;
    bool ICollection.IsSynchronized => false;
    /// <summary>
    /// There is no internal lock, so the instance itself serves as the sync root.
    /// </summary>
    object ICollection.SyncRoot => this;

    void ICollection.CopyTo(Array array, int index) {
        // Writes only the one slot at index; range and element-type checks are left to
        // Array.SetValue.
        array.SetValue(__x, index);
    }

    object? IList.this[int index] {
        get {
            // Any index other than 0, negatives included, throws IndexOutOfRangeException rather
            // than ArgumentOutOfRangeException.
            if (index != 0)
                throw new IndexOutOfRangeException();

            return __x;
        }

        set { throw new NotSupportedException(); }
    }

    bool IList.IsFixedSize => true;
    bool IList.IsReadOnly => true;

    int IList.Add(object? value) { throw new NotSupportedException(); }
    void IList.Clear() { throw new NotSupportedException(); }
    /// <summary>
    /// The argument is cast to T and then compared with EqualityComparer&lt;T&gt;.Default, the same
    /// comparer the generic Contains and IndexOf use.
    /// </summary>
    bool IList.Contains(object? value) { return EqualityComparer<T>.Default.Equals(__x, (T)value!); }
    int IList.IndexOf(object? value) { return EqualityComparer<T>.Default.Equals(__x, (T)value!) ? 0 : -1; }
    void IList.Insert(int index, object? value) { throw new NotSupportedException(); }
    void IList.Remove(object? value) { throw new NotSupportedException(); }
    void IList.RemoveAt(int index) { throw new NotSupportedException(); }

    IEnumerator<T> IEnumerable<T>.GetEnumerator() {
        return new SingleItemEnumerator(__x);
    }

    int IReadOnlyCollection<T>.Count => 1;

    T IReadOnlyList<T>.this[int index] {
        get {
            if (index != 0)
                throw new IndexOutOfRangeException();

            return __x;
        }
    }

    int ICollection<T>.Count => 1;
    bool ICollection<T>.IsReadOnly => true;

    void ICollection<T>.Add(T item) { throw new NotSupportedException(); }
    void ICollection<T>.Clear() { throw new NotSupportedException(); }
    bool ICollection<T>.Contains(T item) { return EqualityComparer<T>.Default.Equals(__x, item); }

    void ICollection<T>.CopyTo(T[] array, int index) {
        // Only array[index] is written, so a target of length n accepts any index from 0 to n - 1.
        array[index] = __x;
    }

    bool ICollection<T>.Remove(T item) { throw new NotSupportedException(); }

    T IList<T>.this[int index] {
        get {
            if (index != 0)
                throw new IndexOutOfRangeException();

            return __x;
        }

        set { throw new NotSupportedException(); }
    }

    int IList<T>.IndexOf(T item) {
        return EqualityComparer<T>.Default.Equals(__x, item) ? 0 : -1;
    }

    void IList<T>.Insert(int index, T item) { throw new NotSupportedException(); }
    void IList<T>.RemoveAt(int index) { throw new NotSupportedException(); }

    //
    // Enumerator implementation.
    //

    private sealed class SingleItemEnumerator : IDisposable, IEnumerator, IEnumerator<T> {
        private readonly T __x;
        /// <summary>
        /// False until the first MoveNext; this is the enumerator's only changing state.
        /// </summary>
        private bool __fetched;

        public SingleItemEnumerator(T x) {
            __x = x;
        }

        /// <summary>
        /// Current does not check the position, so it returns the item even before MoveNext or
        /// after the end.
        /// </summary>
        object? IEnumerator.Current => __x;
        T IEnumerator<T>.Current => __x;

        bool IEnumerator.MoveNext() {
            // The first call sets the flag and returns true, and every later call returns false
            // until Reset clears it.
            if (!__fetched)
                return __fetched = true;

            return false;
        }

        void IEnumerator.Reset() {
            __fetched = false;
        }

        /// <summary>
        /// The enumerator holds nothing to release, so disposal does nothing.
        /// </summary>
        void IDisposable.Dispose() {}
    }
}
