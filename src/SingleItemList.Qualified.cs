/// <summary>
/// Read-only list that always holds exactly one item and serves the generic and non-generic
/// collection interfaces. Every member is explicit, so it can be reached only through an interface
/// reference. Counts are always one, only index zero is valid, and Contains and IndexOf compare
/// with EqualityComparer&lt;T&gt;.Default. Every mutator throws NotSupportedException. Enumeration
/// goes through a private enumerator that yields the item once.
/// </summary>
internal sealed class SingleItemList<T> : System.Collections.IEnumerable, System.Collections.ICollection, System.Collections.IList, System.Collections.Generic.IEnumerable<T>, System.Collections.Generic.IReadOnlyCollection<T>, System.Collections.Generic.IReadOnlyList<T>, System.Collections.Generic.ICollection<T>, System.Collections.Generic.IList<T> {
    private readonly T item;
    public SingleItemList(T item) {
        this.item = item;
    }
    /// <summary>
    /// Each call makes a new enumerator, so separate enumerations do not affect one another.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return new SingleItemList<T>.SingleItemEnumerator(item);
    }
    int System.Collections.ICollection.Count {
        get {
            return 1;
        }
    }
    bool System.Collections.ICollection.IsSynchronized {
        get {
            return false;
        }
    }
    /// <summary>
    /// The list itself serves as the lock object.
    /// </summary>
    object System.Collections.ICollection.SyncRoot {
        get {
            return this;
        }
    }
    void System.Collections.ICollection.CopyTo(System.Array array, int index) {
        // Writes the one item at index; Array.SetValue throws if index is outside the array or if
        // the item's type does not fit.
        array.SetValue(item, index);
    }
    object System.Collections.IList.this[int index] {
        get {
            // Only index 0 exists; any other index, negative ones included, throws
            // IndexOutOfRangeException.
            if (index != 0) {
                throw new System.IndexOutOfRangeException();
            }
            return item;
        }
        // The list is read-only, so setting through the indexer throws.
        set {
            throw new System.NotSupportedException();
        }
    }
    bool System.Collections.IList.IsFixedSize {
        get {
            return true;
        }
    }
    bool System.Collections.IList.IsReadOnly {
        get {
            return true;
        }
    }
    int System.Collections.IList.Add(object value) {
        throw new System.NotSupportedException();
    }
    void System.Collections.IList.Clear() {
        throw new System.NotSupportedException();
    }
    bool System.Collections.IList.Contains(object value) {
        // The value is cast to T, so a value of another type throws InvalidCastException; null is
        // accepted for reference types but throws for value types.
        return System.Collections.Generic.EqualityComparer<T>.Default.Equals(item, (T)value);
    }
    int System.Collections.IList.IndexOf(object value) {
        // Returns 0 when the value equals the item and -1 otherwise; the cast rules of Contains
        // apply here too.
        if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(item, (T)value)) {
            return -1;
        }
        return 0;
    }
    void System.Collections.IList.Insert(int index, object value) {
        throw new System.NotSupportedException();
    }
    void System.Collections.IList.Remove(object value) {
        throw new System.NotSupportedException();
    }
    void System.Collections.IList.RemoveAt(int index) {
        throw new System.NotSupportedException();
    }
    System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator() {
        return new SingleItemList<T>.SingleItemEnumerator(item);
    }
    int System.Collections.Generic.IReadOnlyCollection<T>.Count {
        get {
            return 1;
        }
    }
    T System.Collections.Generic.IReadOnlyList<T>.this[int index] {
        get {
            if (index != 0) {
                throw new System.IndexOutOfRangeException();
            }
            return item;
        }
    }
    int System.Collections.Generic.ICollection<T>.Count {
        get {
            return 1;
        }
    }
    bool System.Collections.Generic.ICollection<T>.IsReadOnly {
        get {
            return true;
        }
    }
    void System.Collections.Generic.ICollection<T>.Add(T value) {
        throw new System.NotSupportedException();
    }
    void System.Collections.Generic.ICollection<T>.Clear() {
        throw new System.NotSupportedException();
    }
    bool System.Collections.Generic.ICollection<T>.Contains(T value) {
        return System.Collections.Generic.EqualityComparer<T>.Default.Equals(item, value);
    }
    void System.Collections.Generic.ICollection<T>.CopyTo(T[] array, int arrayIndex) {
        // Writes only array[arrayIndex]; the array must have a slot there, or the write throws.
        array[arrayIndex] = item;
    }
    bool System.Collections.Generic.ICollection<T>.Remove(T value) {
        throw new System.NotSupportedException();
    }
    /// <summary>
    /// Same rule as the other indexers: only index 0 reads, and writing always throws.
    /// </summary>
    T System.Collections.Generic.IList<T>.this[int index] {
        get {
            if (index != 0) {
                throw new System.IndexOutOfRangeException();
            }
            return item;
        }
        set {
            throw new System.NotSupportedException();
        }
    }
    int System.Collections.Generic.IList<T>.IndexOf(T value) {
        if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(item, value)) {
            return -1;
        }
        return 0;
    }
    void System.Collections.Generic.IList<T>.Insert(int index, T value) {
        throw new System.NotSupportedException();
    }
    void System.Collections.Generic.IList<T>.RemoveAt(int index) {
        throw new System.NotSupportedException();
    }
    private sealed class SingleItemEnumerator : System.IDisposable, System.Collections.IEnumerator, System.Collections.Generic.IEnumerator<T> {
        private readonly T item;
        /// <summary>
        /// False until the first MoveNext sets it and returns true; every later call returns false.
        /// </summary>
        private bool moved;
        public SingleItemEnumerator(T item) {
            this.item = item;
        }
        /// <summary>
        /// Current returns the item whatever the position, even before MoveNext or after the end.
        /// </summary>
        object System.Collections.IEnumerator.Current {
            get {
                return item;
            }
        }
        T System.Collections.Generic.IEnumerator<T>.Current {
            get {
                return item;
            }
        }
        bool System.Collections.IEnumerator.MoveNext() {
            if (!moved) {
                return moved = true;
            }
            return false;
        }
        void System.Collections.IEnumerator.Reset() {
            // Clearing moved lets the next MoveNext produce the item once more.
            moved = false;
        }
        /// <summary>
        /// Holds nothing to release.
        /// </summary>
        void System.IDisposable.Dispose() {
        }
    }
}
