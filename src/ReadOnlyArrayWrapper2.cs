/// <summary>
/// Exposes an array as a read-only list through both the non-generic and the generic collection
/// interfaces. Every read (indexing, counting, enumeration, Contains, IndexOf, CopyTo) is forwarded
/// to the wrapped array, and every member that would change contents or size throws
/// NotSupportedException. All members are explicit interface implementations, so they are reachable
/// only through an interface reference. The array reference is stored as given, not copied, so
/// writes made through the original array show through this view.
/// </summary>
internal sealed class ReadOnlyArrayWrapper2<T> : System.Collections.IEnumerable, System.Collections.ICollection, System.Collections.IList, System.Collections.Generic.IEnumerable<T>, System.Collections.Generic.IReadOnlyCollection<T>, System.Collections.Generic.IReadOnlyList<T>, System.Collections.Generic.ICollection<T>, System.Collections.Generic.IList<T> {
    /// <summary>
    /// Not checked for null in the constructor.
    /// </summary>
    private readonly T[] _items;
    public ReadOnlyArrayWrapper2(T[] a) {
        _items = a;
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        // Casting to the non-generic interface selects the array's own non-generic enumerator.
        return ((System.Collections.IEnumerable)_items).GetEnumerator();
    }
    int System.Collections.ICollection.Count {
        get {
            return _items.Length;
        }
    }
    /// <summary>
    /// Reports false, so callers sharing this view across threads must do their own locking.
    /// </summary>
    bool System.Collections.ICollection.IsSynchronized {
        get {
            return false;
        }
    }
    /// <summary>
    /// Returns the wrapper rather than the array, so locking on it does not lock on the array
    /// itself.
    /// </summary>
    object System.Collections.ICollection.SyncRoot {
        get {
            return this;
        }
    }
    /// <summary>
    /// The array's CopyTo does the checks on the target array, the index and the element type.
    /// </summary>
    void System.Collections.ICollection.CopyTo(System.Array a, int index) {
        ((System.Collections.ICollection)_items).CopyTo(a, index);
    }
    /// <summary>
    /// An index outside 0 to Length-1 throws from the array access, and value-type elements come
    /// back boxed.
    /// </summary>
    object System.Collections.IList.this[int a] {
        get {
            return _items[a];
        }
        set {
            throw new System.NotSupportedException();
        }
    }
    /// <summary>
    /// Together with IsReadOnly this tells IList consumers that adding, removing and assigning are
    /// all refused.
    /// </summary>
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
    int System.Collections.IList.Add(object a) {
        throw new System.NotSupportedException();
    }
    void System.Collections.IList.Clear() {
        throw new System.NotSupportedException();
    }
    bool System.Collections.IList.Contains(object a) {
        // Both lookups go through the array's IList implementation, which compares with Equals,
        // and IndexOf gives -1 when the value is absent.
        return ((System.Collections.IList)_items).Contains(a);
    }
    int System.Collections.IList.IndexOf(object a) {
        return ((System.Collections.IList)_items).IndexOf(a);
    }
    void System.Collections.IList.Insert(int a, object value) {
        throw new System.NotSupportedException();
    }
    void System.Collections.IList.Remove(object a) {
        throw new System.NotSupportedException();
    }
    void System.Collections.IList.RemoveAt(int a) {
        throw new System.NotSupportedException();
    }
    /// <summary>
    /// Uses the array's generic enumerator, so elements are not boxed.
    /// </summary>
    System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator() {
        return ((System.Collections.Generic.IEnumerable<T>)_items).GetEnumerator();
    }
    int System.Collections.Generic.IReadOnlyCollection<T>.Count {
        get {
            return _items.Length;
        }
    }
    T System.Collections.Generic.IReadOnlyList<T>.this[int a] {
        get {
            return _items[a];
        }
    }
    /// <summary>
    /// All three Count members return Length, which is 0 for an empty array.
    /// </summary>
    int System.Collections.Generic.ICollection<T>.Count {
        get {
            return _items.Length;
        }
    }
    bool System.Collections.Generic.ICollection<T>.IsReadOnly {
        get {
            return true;
        }
    }
    void System.Collections.Generic.ICollection<T>.Add(T a) {
        throw new System.NotSupportedException();
    }
    void System.Collections.Generic.ICollection<T>.Clear() {
        throw new System.NotSupportedException();
    }
    bool System.Collections.Generic.ICollection<T>.Contains(T a) {
        return ((System.Collections.Generic.ICollection<T>)_items).Contains(a);
    }
    void System.Collections.Generic.ICollection<T>.CopyTo(T[] a, int index) {
        ((System.Collections.Generic.ICollection<T>)_items).CopyTo(a, index);
    }
    bool System.Collections.Generic.ICollection<T>.Remove(T a) {
        throw new System.NotSupportedException();
    }
    /// <summary>
    /// Reads match the read-only indexer, and the setter throws even though IList&lt;T&gt; declares
    /// one.
    /// </summary>
    T System.Collections.Generic.IList<T>.this[int a] {
        get {
            return _items[a];
        }
        set {
            throw new System.NotSupportedException();
        }
    }
    int System.Collections.Generic.IList<T>.IndexOf(T a) {
        return ((System.Collections.Generic.IList<T>)_items).IndexOf(a);
    }
    void System.Collections.Generic.IList<T>.Insert(int a, T value) {
        throw new System.NotSupportedException();
    }
    void System.Collections.Generic.IList<T>.RemoveAt(int a) {
        throw new System.NotSupportedException();
    }
}
