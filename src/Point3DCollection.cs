/*
 * Holds a list of 3D points behind list and collection interfaces, counting every change in a
 * version field so the struct enumerator can detect edits made during enumeration. Points are
 * written as space-separated text, each formatted with a composite format built around the
 * caller's format string. They are read back from text in the invariant culture, three numbers per
 * point. A shared empty instance is created lazily for each thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

[TypeConverter(typeof(StringValueConverter2))]
internal sealed class Point3DCollection : IFormattable, IList<Point3D>, ICollection<Point3D>, IEnumerable<Point3D>, System.Collections.IEnumerable {
    public Point3DCollection() {
        this.items = new List<Point3D>();
    }
    public Point3DCollection(int capacity) {
        this.items = new List<Point3D>(capacity);
    }
    public void Add(Point3D item) {
        this.items.Add(item);
        // Every mutating member bumps version. A new mutation that skips this would let open
        // enumerators keep going over changed data.
        this.version++;
    }
    public void Clear() {
        this.items.Clear();
        this.version++;
    }
    public bool Contains(Point3D item) {
        return this.items.Contains(item);
    }
    public int IndexOf(Point3D item) {
        return this.items.IndexOf(item);
    }
    public void Insert(int index, Point3D item) {
        this.items.Insert(index, item);
        this.version++;
    }
    public bool Remove(Point3D item) {
        // Only the first equal point is removed. When none is found, version is left alone and
        // false is returned.
        int index = this.IndexOf(item);
        if (index >= 0) {
            this.items.RemoveAt(index);
            this.version++;
            return true;
        }
        return false;
    }
    public void RemoveAt(int index) {
        this.RemoveAtUnchecked(index);
    }
    internal void RemoveAtUnchecked(int index) {
        this.items.RemoveAt(index);
        this.version++;
    }
    public Point3D this[int index] {
        get {
            return this.items[index];
        }
        set {
            this.items[index] = value;
            this.version++;
        }
    }
    public int Count {
        get {
            return this.items.Count;
        }
    }
    public void CopyTo(Point3D[] array, int index) {
        if (array == null) {
            throw new ArgumentNullException(StringTable4.airm(-661733496));
        }
        // Rejects a start that leaves too little room. For example, three points at index 2 of a
        // four-slot array need slots 2 to 4, and 2 + 3 = 5 exceeds 4.
        if (index < 0 || index + this.items.Count > array.Length) {
            throw new ArgumentOutOfRangeException(StringTable4.airm(-661733499));
        }
        this.items.CopyTo(array, index);
    }
    bool ICollection<Point3D>.IsReadOnly {
        get {
            return false;
        }
    }
    public Enumerator2 GetStructEnumerator() {
        return new Enumerator2(this);
    }
    IEnumerator<Point3D> IEnumerable<Point3D>.GetEnumerator() {
        return this.GetStructEnumerator();
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return this.GetStructEnumerator();
    }
    internal static Point3DCollection GetEmpty() {
        // Created on first request in each thread, since the field is thread-static, so each
        // thread gets its own instance.
        if (Point3DCollection.empty == null) {
            Point3DCollection.empty = new Point3DCollection();
        }
        return Point3DCollection.empty;
    }
    internal Point3D GetAt(int index) {
        return this.items[index];
    }
    public override string ToString() {
        return this.FormatItems(null, null);
    }
    public string FormatWith(IFormatProvider provider) {
        return this.FormatItems(null, provider);
    }
    string IFormattable.ToString(string format, IFormatProvider provider) {
        return this.FormatItems(format, provider);
    }
    internal string FormatItems(string format, IFormatProvider provider) {
        // An empty collection formats as an empty string without consulting the provider.
        if (this.items.Count == 0) {
            return string.Empty;
        }
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < this.items.Count; i++) {
            // The caller's format string is placed between two table strings to build the
            // composite format for each point. A null format adds nothing.
            stringBuilder.AppendFormat(provider, StringTable4.airm(-661697553) + format + StringTable4.airm(-662491206), new object[] {
                    this.items[i]
                });
            if (i != this.items.Count - 1) {
                stringBuilder.Append(' ');
            }
        }
        return stringBuilder.ToString();
    }
    public static Point3DCollection Parse(string source) {
        IFormatProvider culture = UriResolution.GetInvariantCulture();
        NumberTokenReader reader = new NumberTokenReader(source, culture);
        Point3DCollection result = new Point3DCollection();
        // Each pass reads one point, taking the first coordinate through alwq and the other two
        // through alwr. Values are converted with the invariant culture, so parsing does not
        // depend on the current locale.
        while (reader.bjfl()) {
            Point3D point = new Point3D(Convert.ToDouble(reader.alwq(), culture), Convert.ToDouble(reader.alwr(), culture), Convert.ToDouble(reader.alwr(), culture));
            result.Add(point);
        }
        return result;
    }
    private readonly List<Point3D> items;
    [NonSerialized]
    private int version;
    [ThreadStatic]
    private static Point3DCollection empty;
    /// <summary>
    /// index is -1 before the first MoveNext, the current point's position while enumerating, and
    /// -2 once the end is passed.
    /// </summary>
    public struct Enumerator2 : System.Collections.IEnumerator, IEnumerator<Point3D>, IDisposable {
        internal Enumerator2(Point3DCollection collection) {
            owner = collection;
            version = collection.version;
            index = -1;
            current = default(Point3D);
        }
        public bool MoveNext() {
            // If version differs from the one captured at construction, the collection has changed
            // and enumeration throws.
            if (version == owner.version) {
                // Once index reaches -2 it stays there, so later calls keep returning false. With
                // two points, index goes -1, 0, 1, then -2.
                if (index > -2 && index < owner.items.Count - 1) {
                    index = index + 1;
                    current = owner.items[index];
                    return true;
                }
                index = -2;
                return false;
            }
            throw new InvalidOperationException(ErrorMessages2.arwu);
        }
        /// <summary>
        /// Reset rewinds to before the first point, but only while the collection is unchanged.
        /// </summary>
        public void Reset() {
            if (version == owner.version) {
                index = -1;
                return;
            }
            throw new InvalidOperationException(ErrorMessages2.arwu);
        }
        public Point3D Current {
            get {
                // Before the first MoveNext and after the end, Current throws, with a different
                // message for each case.
                if (index > -1) {
                    return current;
                }
                if (index == -1) {
                    throw new InvalidOperationException(ErrorMessages2.arwv);
                }
                throw new InvalidOperationException(ErrorMessages2.arww);
            }
        }
        object System.Collections.IEnumerator.Current {
            get {
                return this.Current;
            }
        }
        void IDisposable.Dispose() {
        }
        private Point3D current;
        private readonly Point3DCollection owner;
        private readonly int version;
        private int index;
    }
}
