/*
 * Maps XAML namespace prefixes to namespace strings held in a bucket array, and exposes the map
 * both as a non-generic IDictionary and as an IXamlNamespaceResolver. Lookups and writes go
 * through the private helpers _Add, _GetNamespace, _Contains and _RemoveFirst. Keys, Values and
 * GetNamespacePrefixes walk the buckets directly, with _HashTable bounding each loop.
 */
using System;
using System.Collections;
using System.Xaml;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Resources;
using System.Linq;

internal sealed partial class PrefixNamespaceMap : IDictionary, ICollection, IEnumerable, IXamlNamespaceResolver {
    #region constructors

    public PrefixNamespaceMap() {
        InitTables();
    }

    /// <summary>
    /// Copies the source bucket by bucket, including each entry's next link, and recounts _Count as
    /// the buckets whose namespace is not null. An empty source gets fresh tables instead.
    /// </summary>
    public PrefixNamespaceMap(PrefixNamespaceMap from) {
        if (from == null)
            throw new ArgumentNullException("from");
        if (from != null && from.Count > 0) {
            _HashTable = from._HashTable;

            if (_Buckets == null) {
                _Buckets = new NamespaceEntry[_HashTable + 1];
            }
            _Count = 0;
            for (int i = 0; i <= _HashTable; i++) {
                if (from._Buckets[i].ns != null)
                    _Count++;
                _Buckets[i].prefix = from._Buckets[i].prefix;
                _Buckets[i].ns = from._Buckets[i].ns;
                _Buckets[i].next = from._Buckets[i].next;
            }
        }
        else
            InitTables();

    }

    #endregion

    #region IDictionary implementation

    public void Add(object key, object value) {
        // Only strings are accepted, so a key of 42 raises ArgumentException before anything is
        // stored.
        if (!(key is string) || !(value is string))
            throw new ArgumentException(ErrorMessages2.UseStringsForKeysAndValues);

        _Add((string)key, (string)value);
    }

    public void Clear() {
        ResetBuckets();
        // With _HashTable at 0, GetNamespacePrefixes yields nothing and the Keys and Values loops
        // run zero times.
        _HashTable = 0;
        _Count = 0;
    }

    public bool Contains(object key) {
        return _Contains((string)key);
    }

    public void Remove(object key) {
        _RemoveFirst((string)key);
    }

    public void CopyTo(Array array, int index) {
        // Copying goes through an intermediate dictionary built with PrefixKey.None. A null result
        // leaves the array untouched.
        IDictionary dictionary = PrivateCopyHashtableValues(PrefixKey.None);
        if (dictionary != null)
            dictionary.CopyTo(array, index);
    }

    #endregion

    #region IXamlNamespaceResolver implementation

    public string GetNamespace(string prefix) {
        return _GetNamespace(prefix);
    }

    public IEnumerable<NamespaceDeclaration> GetNamespacePrefixes() {
        if (_HashTable <= 0)
            yield break;
        // Buckets are walked from index _HashTable - 1 down to 0.
        for (int i = _HashTable - 1; i >= 0; i--)
            yield return new NamespaceDeclaration(_Buckets[i].ns, _Buckets[i].prefix);
    }

    public bool IsFixedSize { get { return false; } }

    public bool IsReadOnly { get { return _Readonly; } }

    #region ICollection implementation

    public object this[object key] {
        get {
            if (!(key is string))
                throw new ArgumentException(ErrorMessages2.UseStringsForKeysAndValues);

            return _GetNamespace((string)key);
        }
        set {
            if (!(key is string) || !(value is string))
                throw new ArgumentException(ErrorMessages2.UseStringsForKeysAndValues);

            // The indexer setter stores through _Add, the same path Add uses.
            _Add((string)key, (string)value);
        }
    }

    public ICollection Keys {
        get {
            ArrayList aList = new ArrayList(_HashTable + 1);
            for (int i = 0; i < _HashTable; i++) {
                // A prefix found in several buckets is listed once, and buckets with a null
                // namespace are skipped.
                if (_Buckets[i].ns != null && !aList.Contains(_Buckets[i].prefix))
                    aList.Add(_Buckets[i].prefix);
            }
            return aList;
        }
    }

    public ICollection Values {
        get {
            HybridDictionary aList = new HybridDictionary(_HashTable + 1);
            for (int i = 0; i < _HashTable; i++) {
                if (_Buckets[i].ns != null)
                    aList[_Buckets[i].prefix] = _Buckets[i].ns;
            }
            return aList.Values;
        }
    }
    public int Count { get { return _Count; } }
    /// <summary>
    /// Synchronization is delegated to the bucket array.
    /// </summary>
    public bool IsSynchronized { get { return _Buckets.IsSynchronized; } }
    public object SyncRoot { get { return _Buckets.SyncRoot; } }
    #endregion
    #endregion
}
