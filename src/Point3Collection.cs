/*
 * Holds an ordered, mutable list of Vector3 points, formats it as space-separated text and parses
 * it back from numeric text. Every mutating call bumps a version counter, which the struct
 * enumerator compares on each MoveNext and Reset to detect changes made during enumeration. Parse
 * reads numbers three at a time with the invariant culture, while formatting uses the caller's
 * format and provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

[TypeConverter(typeof(OpaqueValueTypeConverter))]
sealed partial class Point3Collection : IFormattable, IList<Vector3>
{
    public Point3Collection() {
        items = new List<Vector3>();
    }

    public Point3Collection(int capacity) {
        items = new List<Vector3>(capacity);
    }

    #region Implementation of IList<Vector3>

    /// <summary>
    /// Every mutation increments version; an edit path that skipped this would let an open
    /// Point3Enumerator miss the change.
    /// </summary>
    public void Add(Vector3 item) {
        items.Add(item);
        ++version;
    }

    public void Clear() {
        items.Clear();
        ++version;
    }

    public bool Contains(Vector3 item) => items.Contains(item);

    public int IndexOf(Vector3 item) => items.IndexOf(item);

    public void Insert(int index, Vector3 item) {
        items.Insert(index, item);
        ++version;
    }

    /// <summary>
    /// Removes only the first equal point. version changes only when something is removed, so a
    /// Remove that finds nothing leaves open enumerators valid.
    /// </summary>
    public bool Remove(Vector3 item) {
        var index = IndexOf(item);
        if (index >= 0) {
            items.RemoveAt(index);
            ++version;
            return true;
        }
        return false;
    }

    public void RemoveAt(int index) {
        RemoveAtCore(index);
    }

    /// <summary>
    /// Lets internal callers remove by index with the same version bump as RemoveAt.
    /// </summary>
    internal void RemoveAtCore(int index) {
        items.RemoveAt(index);
        ++version;
    }

    public Vector3 this[int index] {
        get => items[index];
        set {
            items[index] = value;
            ++version;
        }
    }

    #endregion

    #region Implementation of ICollection<Vector3>

    public int Count => items.Count;


    public void CopyTo(Vector3[] array, int index) {
        if (array == null)
            throw new ArgumentNullException(StringTable4.GetString(-661735152));
        if (index < 0)
            throw new ArgumentOutOfRangeException(StringTable4.GetString(-661735123));
        // The array must have room for all items from index on. For example, 3 items at index 2 in
        // an array of length 4 need 5 slots, so this throws rather than copying part of the list.
        if (index + items.Count > array.Length)
            throw new ArgumentOutOfRangeException(StringTable4.GetString(-661735123));
        items.CopyTo(array, index);
    }

    bool ICollection<Vector3>.IsReadOnly => false;

    public Point3Enumerator GetValueEnumerator() => new Point3Enumerator(this);


    #endregion

    #region Implementation of IEnumerable<Vector3>
    IEnumerator<Vector3> IEnumerable<Vector3>.GetEnumerator() => GetValueEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetValueEnumerator();
    #endregion

    /// <summary>
    /// Creates the shared instance on the first call and returns that same object afterwards, so a
    /// change made through it is seen by every caller.
    /// </summary>
    internal static Point3Collection SharedInstance() {
        if (sharedInstance == null)
            sharedInstance = new Point3Collection();
        return sharedInstance;
    }

    internal Vector3 GetItemAt(int i) => items[i];

    #region Implementation of IFormattable

    public override string ToString() => FormatItems(null, null);
    public string ToFormattedString(IFormatProvider provider) => FormatItems(null, provider);

    string IFormattable.ToString(string format, IFormatProvider provider) => FormatItems(format, provider);

    /// <summary>
    /// An empty collection gives an empty string. Otherwise each point is formatted with the
    /// provider using a composite format built from two table strings around the caller's format,
    /// and the points are joined by single spaces with none at the end.
    /// </summary>
    internal string FormatItems(string format, IFormatProvider provider) {
        if (items.Count == 0)
            return string.Empty;
        var sb = new StringBuilder();
        for (int i = 0; i < items.Count; ++i) {
            sb.AppendFormat(provider,
                StringTable4.GetString(-661697553) + format + StringTable4.GetString(-662491206),
                items[i]);
            if (i != items.Count - 1)
                sb.Append(' ');
        }

        return sb.ToString();
    }

    #endregion

    #region Static

    /// <summary>
    /// Reads tokens in groups of three per point: the first comes from NextToken and the second and
    /// third from NextTokenRequired. For example, "1 2 3 4 5 6" gives points (1,2,3) and (4,5,6),
    /// and input with no tokens gives an empty collection.
    /// </summary>
    public static Point3Collection Parse(string text) {
        var culture = UriResolution.GetInvariantCulture();
        var lexer = new NumberTokenReader(
            text,
            culture
        );

        var list = new Point3Collection();
        while (lexer.NextToken()) {
            var point = new Vector3(
                Convert.ToDouble(lexer.GetCurrentToken(), culture),
                Convert.ToDouble(lexer.NextTokenRequired(), culture),
                Convert.ToDouble(lexer.NextTokenRequired(), culture)
            );
            list.Add(point);
        }

        return list;
    }

    #endregion

    #region Types

    public partial struct Point3Enumerator : IEnumerator, IEnumerator<Vector3>, IDisposable
    {
        /// <summary>
        /// Snapshots the owner's version. index -1 means not started and -2 means finished.
        /// </summary>
        internal Point3Enumerator(Point3Collection owner) {
            collection = owner;
            version = owner.version;
            index = -1;
            current = default(Vector3);
        }

        /// <summary>
        /// Advances while index is below Count - 1. With 2 items, index goes from -1 to 0, then to
        /// 1, and the third call sets -2 and returns false. A version mismatch throws even after
        /// the end has been reached.
        /// </summary>
        public bool MoveNext() {
            if (version == collection.version) {
                if (index >= -1 && index < collection.items.Count - 1) {
                    this.current = collection.items[++this.index];
                    return true;
                }
                index = -2;
                return false;
            }
            throw new InvalidOperationException(ErrorMessages2.CollectionModified);
        }

        public void Reset() {
            if (version == collection.version) {
                index = -1;
                return;
            }
            throw new InvalidOperationException(ErrorMessages2.CollectionModified);
        }

        /// <summary>
        /// An index above -1 returns the cached point, -1 means MoveNext has not been called yet,
        /// and any other value means the end was reached.
        /// </summary>
        public Vector3 Current {
            get {
                if (index > -1) {
                    return current;
                }
                if (this.index == -1) {
                    throw new InvalidOperationException(ErrorMessages2.EnumeratorNotStarted);
                }
                throw new InvalidOperationException(ErrorMessages2.EnumeratorReachedEnd);
            }
        }
    }

    #endregion
}
