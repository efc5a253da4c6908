/// <summary>
/// Gathers several independent helpers: an architecture-folder override, a read-only list wrapper
/// over an array, a line-by-line template parser, a shared cache policy, two views that read
/// fixed-width rows from a byte segment, a validated status code with tagged and token conversions,
/// and a small object pool. The parser keeps its results in fields, so `Parse` has to run before
/// `GetContent` returns anything. The row views take 1-based row numbers and read each column with
/// `NumberTable` as either a short or a wide value. The pool claims slots with
/// `Interlocked.CompareExchange`, so two callers of `Rent` cannot take the same pooled object.
/// </summary>
internal abstract class RuntimeIdentifierBase : PathResolver
{
    protected override string GetArchitectureFolder(
      System.Runtime.InteropServices.Architecture architecture)
    {
      // Only Arm64 gets a folder name of its own here; every other architecture falls through to
      // the base resolver.
      return architecture == System.Runtime.InteropServices.Architecture.Arm64 ? fed.airm(-661674322) : base.GetArchitectureFolder(architecture);
    }
}

/// <summary>
/// Wraps the caller's array without copying it, so later writes to that array show through every
/// interface. Each mutating member throws `NotSupportedException`.
/// </summary>
internal sealed class ReadOnlyArray<T> : 
  System.Collections.IList,
  System.Collections.Generic.IReadOnlyList<T>,
  System.Collections.Generic.IList<T>
{
    private readonly T[] items;

    public ReadOnlyArray(T[] items) => this.items = items;

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable) items).GetEnumerator();

    int System.Collections.ICollection.Count => items.Length;

    bool System.Collections.ICollection.IsSynchronized => false;

    /// <summary>
    /// The wrapper itself serves as the lock object.
    /// </summary>
    object System.Collections.ICollection.SyncRoot => this;

    void System.Collections.ICollection.CopyTo(System.Array array, int index) => ((System.Collections.ICollection) items).CopyTo(array, index);

    object System.Collections.IList.this[int index]
    {
        get => items[index];
        // Reads go straight to the array, but writes through the non-generic indexer are rejected.
        set => throw new System.NotSupportedException();
    }

    bool System.Collections.IList.IsFixedSize => true;

    bool System.Collections.IList.IsReadOnly => true;

    int System.Collections.IList.Add(object value) => throw new System.NotSupportedException();

    void System.Collections.IList.Clear() => throw new System.NotSupportedException();

    bool System.Collections.IList.Contains(
      object value)
    {
        // Membership and `IndexOf` are delegated to the array's own `IList` implementation, which
        // compares with `Equals`.
        return ((System.Collections.IList) items).Contains(value);
    }

    int System.Collections.IList.IndexOf(
      object value)
    {
        return ((System.Collections.IList) items).IndexOf(value);
    }

    void System.Collections.IList.Insert(int index, object value) => throw new System.NotSupportedException();

    void System.Collections.IList.Remove(object value) => throw new System.NotSupportedException();

    void System.Collections.IList.RemoveAt(int index) => throw new System.NotSupportedException();

    System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator() => ((System.Collections.Generic.IEnumerable<T>) items).GetEnumerator();

    int System.Collections.Generic.IReadOnlyCollection<T>.Count => items.Length;

    T System.Collections.Generic.IReadOnlyList<T>.this[int index] => items[index];

    int System.Collections.Generic.ICollection<T>.Count => items.Length;

    bool System.Collections.Generic.ICollection<T>.IsReadOnly => true;

    void System.Collections.Generic.ICollection<T>.Add(
      T item)
    {
        throw new System.NotSupportedException();
    }

    void System.Collections.Generic.ICollection<T>.Clear() => throw new System.NotSupportedException();

    bool System.Collections.Generic.ICollection<T>.Contains(
      T item)
    {
        return ((System.Collections.Generic.ICollection<T>) items).Contains(item);
    }

    void System.Collections.Generic.ICollection<T>.CopyTo(
      T[] array,
      int arrayIndex)
    {
        ((System.Collections.Generic.ICollection<T>) items).CopyTo(array, arrayIndex);
    }

    bool System.Collections.Generic.ICollection<T>.Remove(T item) => throw new System.NotSupportedException();

    T System.Collections.Generic.IList<T>.this[int index]
    {
        get => items[index];
        set => throw new System.NotSupportedException();
    }

    int System.Collections.Generic.IList<T>.IndexOf(T item) => ((System.Collections.Generic.IList<T>) items).IndexOf(item);

    void System.Collections.Generic.IList<T>.Insert(int index, T item) => throw new System.NotSupportedException();

    void System.Collections.Generic.IList<T>.RemoveAt(int index) => throw new System.NotSupportedException();
}
internal sealed class TemplateParser
{
    private string title;
    private string content;
    private string author;
    private grj mode;
    private int lineNumber;
    private System.Text.StringBuilder builder;
    /// <summary>
    /// `ParseLine` uses this pattern twice on each template line: once to pull placeholders out
    /// before escaping, then again on the escaped text to insert named groups. The header pattern
    /// is built lazily on first use.
    /// </summary>
    private static System.Text.RegularExpressions.Regex placeholderRegex = new System.Text.RegularExpressions.Regex(fed.airm(-662234007), System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    private static System.Lazy<System.Text.RegularExpressions.Regex> headerRegex = new System.Lazy<System.Text.RegularExpressions.Regex>(() => new System.Text.RegularExpressions.Regex(fed.airm(-661652537), System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant));

    /// <summary>
    /// Each call resets the builder and the line counter. Title, author and mode are not cleared,
    /// so values from an earlier call stay unless the new header sets them again.
    /// </summary>
    public void Parse(string text)
    {
        builder = new System.Text.StringBuilder();
        System.IO.StringReader reader = new System.IO.StringReader(text);
        lineNumber = 1;
        while (true)
        {
            string line = reader.ReadLine();
            if (line != null)
            {
                ParseLine(line);
                // The counter is 1-based. `ParseLine` relies on it to spot the header line, and
                // `Fail` reports it.
                ++lineNumber;
            }
            else
                break;
        }
        // Content is the concatenation of the wrapped fragment built from every non-header line.
        SetContent(builder.ToString());
    }

    public string GetTitle() => title;

    private void SetTitle(string value) => title = value;

    public string GetContent() => content;

    private void SetContent(string value) => content = value;

    public string GetAuthor() => author;

    private void SetAuthor(string value) => author = value;

    public grj GetMode() => mode;

    private void SetMode(grj value) => mode = value;

    private void ParseLine(string line)
    {
        string name = default;
        if (lineNumber == 1 && line.StartsWith(fed.airm(-662233998), System.StringComparison.Ordinal))
        {
            // Drops the first 10 and last 2 characters. For a 30-character line this keeps
            // characters 10 to 27, which is 18 characters. A line shorter than 12 characters makes
            // `Substring` throw.
            line = line.Substring(10, line.Length - 10 - 2);
            line = line.Replace(fed.airm(-662234111), fed.airm(-662234088));
            foreach (System.Text.RegularExpressions.Match match in headerRegex.Value.Matches(line))
            {
                name = match.Groups[fed.airm(-662233909)].Value;
                string value = match.Groups[fed.airm(-662457793)].Value;
                value = value.Replace(fed.airm(-662234088), fed.airm(-662455227));
                // Author and title take the value as given. Mode accepts exactly two values, and
                // any other value leaves it unchanged. An unknown field name stops parsing through
                // `Fail`.
                if (name == fed.airm(-662233919))
                    SetAuthor(value);
                else if (name == fed.airm(-662451411))
                    SetTitle(value);
                else if (name == fed.airm(-662233903))
                {
                    if (value == fed.airm(-662233876))
                        SetMode(grj.Default);
                    else if (value == fed.airm(-662233859))
                        SetMode(grj.Alternate);
                }
                else
                    Fail(string.Format(fed.airm(-662233974), name));
            }
        }
        else
        {
            System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
            // Each placeholder's text is recorded, and the placeholder is replaced by a fixed
            // string, before `Regex.Escape` runs on the line.
            string pattern = placeholderRegex.Replace(line, new System.Text.RegularExpressions.MatchEvaluator(match =>
            {
                parts.Add(match.Value);
                return fed.airm(-662233792);
            }));
            pattern = System.Text.RegularExpressions.Regex.Escape(pattern);
            int length;
            // A single `Replace` pass does not rescan its own output, so the loop repeats until a
            // pass leaves the length unchanged.
            do
            {
                length = pattern.Length;
                pattern = pattern.Replace(fed.airm(-662233948), fed.airm(-662233935));
            }
            while (pattern.Length != length);
            // The collapsed sequence is then rewritten into its final form.
            pattern = pattern.Replace(fed.airm(-662233935), fed.airm(-662233784));
            if (parts.Count != 0)
            {
                // Groups are numbered from 1 in order of appearance. With two placeholders, the
                // first gets a name built from 1 and the second from 2.
                int counter = 0;
                pattern = placeholderRegex.Replace(pattern, new System.Text.RegularExpressions.MatchEvaluator(match =>
                {
                    string groupName = fed.airm(-662233927) + ++counter + fed.airm(-662233902);
                    parts.Add(groupName);
                    return groupName;
                }));
            }
            // Every template line becomes a fragment wrapped in the same prefix and suffix.
            builder.Append(fed.airm(-662233786));
            builder.Append(pattern);
            builder.Append(fed.airm(-662233745));
        }
    }

    /// <summary>
    /// Throws a plain `Exception` carrying the current line number, which aborts `Parse` before
    /// content is set.
    /// </summary>
    private void Fail(string message) => throw new System.Exception(string.Format(fed.airm(-662233809), lineNumber, message));
}
internal static class CachePolicies
{
    /// <summary>
    /// A single static instance is shared by every user. An entry expires once it goes 15 seconds
    /// without access, and each access restarts that window.
    /// </summary>
    public static readonly System.Runtime.Caching.CacheItemPolicy ShortLivedPolicy = new System.Runtime.Caching.CacheItemPolicy()
    {
        SlidingExpiration = System.TimeSpan.FromSeconds(15.0)
    };
}
/// <summary>
/// Reads rows of two columns. A column size of 2 selects a short read, and any other size a wide
/// read. With sizes 2 and 4, a row is 6 bytes wide and the second column starts at byte 2.
/// </summary>
internal readonly struct RowLayout
{
    internal readonly int rowCount;
    private readonly bool primaryIsShort;
    private readonly bool secondaryIsShort;
    private readonly int secondaryOffset;
    internal readonly int rowWidth;
    internal readonly ByteSegment2 buffer;

    internal RowLayout(int rowCount, int primarySize, int secondarySize, ByteSegment2 data, int offset)
    {
        this.rowCount = rowCount;
        primaryIsShort = primarySize == 2;
        secondaryIsShort = secondarySize == 2;
        secondaryOffset = primarySize;
        rowWidth = secondaryOffset + secondarySize;
        // The view covers exactly `rowCount` rows starting at `offset`.
        buffer = data.Slice(offset, rowWidth * rowCount);
    }

    internal ErrorCode2 GetPrimaryRange(ErrorCode2 row)
    {
        // Row numbers are 1-based, so with a 6-byte row width, row 3 starts at byte 12.
        int offset = (row.GetCode() - 1) * rowWidth;
        return ErrorCode2.FromInt(NumberTable.rde(buffer, offset, primaryIsShort));
    }

    internal GuidRef GetSecondaryRange(ErrorCode2 row)
    {
        int offset = (row.GetCode() - 1) * rowWidth;
        return GuidRef.rct(NumberTable.rdf(buffer, offset + secondaryOffset, secondaryIsShort));
    }
}
internal static class KindExtensions
{
    public static bool IsSpecialKind(this EntryOptions kind) => kind == EntryOptions.Kind3 || kind == EntryOptions.Kind9 || kind == EntryOptions.Kind10;
}
/// <summary>
/// Each row holds four columns ordered reference, flag, reference, flag. With a reference size of 4
/// and a flag size of 2, the offsets are 0, 4, 6 and 10 and a row is 12 bytes wide.
/// </summary>
internal readonly struct ExtendedRowLayout
{
    internal readonly int rowCount;
    private readonly bool flagIsShort;
    private readonly bool referenceIsShort;
    private readonly int secondOffset;
    private readonly int thirdOffset;
    private readonly int fourthOffset;
    internal readonly int rowWidth;
    internal readonly ByteSegment2 buffer;

    internal ExtendedRowLayout(int rowCount, int flagSize, int referenceSize, ByteSegment2 data, int offset)
    {
        this.rowCount = rowCount;
        flagIsShort = flagSize == 2;
        referenceIsShort = referenceSize == 2;
        secondOffset = referenceSize;
        thirdOffset = secondOffset + flagSize;
        fourthOffset = thirdOffset + referenceSize;
        rowWidth = fourthOffset + flagSize;
        buffer = data.Slice(offset, rowWidth * rowCount);
    }

    internal Handle GetFirstRange(MarkerCode row)
    {
        // Row numbers are 1-based. With 12-byte rows, row 2 starts at byte 12, and its third
        // column is at byte 18.
        int offset = (row.RawValue() - 1) * rowWidth;
        return Handle.FromInt(NumberTable.rdf(buffer, offset, referenceIsShort));
    }

    internal FlagCode GetSecondValue(MarkerCode row)
    {
        int offset = (row.RawValue() - 1) * rowWidth;
        return FlagCode.Of(NumberTable.rdf(buffer, offset + secondOffset, flagIsShort));
    }

    internal GuidRef GetThirdRange(MarkerCode row)
    {
        int offset = (row.RawValue() - 1) * rowWidth;
        return GuidRef.rct(NumberTable.rdf(buffer, offset + thirdOffset, referenceIsShort));
    }

    internal FlagCode GetFourthRange(MarkerCode row)
    {
        int offset = (row.RawValue() - 1) * rowWidth;
        return FlagCode.Of(NumberTable.rdf(buffer, offset + fourthOffset, flagIsShort));
    }
}
/// <summary>
/// Every construction path, including both explicit conversions, runs the value through
/// `RangeValidator.aten` before storing it.
/// </summary>
internal readonly struct StatusCode3 : System.IEquatable<StatusCode3>
{
    private readonly int value;

    private StatusCode3(int value)
    {
        if (!RangeValidator.aten(value))
            ErrorThrower.atnv(ErrorCode.Status, value);
        this.value = value;
    }

    internal static StatusCode3 Of(int value) => new StatusCode3(value);

    /// <summary>
    /// The tagged form carries tag 49. The token form puts that same 49 (0x31) in the top byte and
    /// ORs the value into the low bits, so a value of 5 becomes 0x31000005.
    /// </summary>
    public static implicit operator PackedCode2(StatusCode3 code) => new PackedCode2((byte) 49, code.value);

    public static implicit operator Token2(StatusCode3 code) => new Token2((uint) (822083584L | code.value));

    public static explicit operator StatusCode3(PackedCode2 code)
    {
        // A mismatched tag or token kind is reported through `ErrorThrower.atob`, and the payload
        // is then validated again by the constructor.
        if (code.GetTag() != (byte) 49)
            ErrorThrower.atob();
        return new StatusCode3(code.GetPayload());
    }

    public static explicit operator StatusCode3(Token2 token)
    {
        if (token.GetKind() != 822083584U)
            ErrorThrower.atob();
        return new StatusCode3(token.GetRowNumber());
    }

    public bool IsZero() => value == 0;

    internal int GetValue() => value;

    /// <summary>
    /// Equality and hashing depend on the stored integer alone.
    /// </summary>
    public static bool operator ==(StatusCode3 left, StatusCode3 right) => left.value == right.value;

    public override bool Equals(object obj) => obj is StatusCode3 other && other.value == value;

    public bool Equals(StatusCode3 other) => value == other.value;

    public override int GetHashCode() => value.GetHashCode();

    public static bool operator !=(StatusCode3 left, StatusCode3 right) => left.value != right.value;

    public Address ToErrorInfo() => Address.afmi(value);
}
internal sealed class ObjectPool<T> where T : class
{
    private readonly ObjectPool<T>.Slot[] slots;
    private readonly System.Func<T> factory;

    /// <summary>
    /// The slot count is fixed at construction. The pool starts empty and fills only through
    /// `Return`.
    /// </summary>
    public ObjectPool(System.Func<T> factory, int size)
    {
        this.factory = factory;
        slots = new ObjectPool<T>.Slot[size];
    }

    private T Create() => factory();

    public T Rent()
    {
        ObjectPool<T>.Slot[] items = slots;
        for (int i = 0; i < items.Length; ++i)
        {
            T item = items[i].Value;
            // `CompareExchange` returns the slot's previous content, which equals `item` only if
            // this caller emptied the slot itself. If another thread took the object first, the
            // scan moves on, and when no slot yields one the factory makes a new object.
            if (item != null && item == System.Threading.Interlocked.CompareExchange<T>(ref items[i].Value, null, item))
                return item;
        }
        return Create();
    }

    public void Return(T item)
    {
        ObjectPool<T>.Slot[] items = slots;
        for (int i = 0; i < items.Length; ++i)
        {
            // The object goes into the first empty slot. When every slot is full it is simply not
            // kept.
            if (items[i].Value == null)
            {
                items[i].Value = item;
                break;
            }
        }
    }

    /// <summary>
    /// The field sits in a struct so that `ref items[i].Value` can be passed to `Interlocked`
    /// directly on the array element.
    /// </summary>
    private struct Slot
    {
        public T Value;
    }
}
