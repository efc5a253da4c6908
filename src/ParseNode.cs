/*
 * Builds and holds one node of a parsed name tree, and provides the parse entry points that
 * produce it. The static parse methods get a ParsedRange from ParserCore.Parse, and Create turns
 * it into a ParseNode. Create then passes that node to the caller's NodeFactory to get the final
 * T. Qualifiers in a range become a chain of factory-made nodes linked through Child, and each
 * argument is parsed into a child node by the same recursive Create. Label and metadata live on
 * the innermost node of a chain, and outer nodes read them through Child. Formatting, equality and
 * hashing are handed to ParserCore.
 */
using Talrono.FX;
using Talrono.FX.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

partial struct ParseNode<T> : ParserCore.IParseResult, INodeBase, INode2, INamedNode, IFormattable, IEquatable<ParseNode<T>>
    where T : class, ParseNode<T>.ISubtype
{
    /// <summary>
    /// Name text taken from source; Text fills it lazily when empty, and SetText sets it directly.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string text;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string source;

    /// <summary>
    /// Null means not yet computed; IsSimple fills it and caches the result, and SetChildren and
    /// SetSource reset it.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    bool? isSimple;

    /// <summary>
    /// Used only while child is null; when a child exists, Label reads through the child instead.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    string? label;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    INode2? child;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    IList<INode2> children;

    IList<ArrayTypeDescriptor> attributes;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    AssemblyInfo? metadata;

    /// <summary>
    /// Leaves the node with empty strings and new empty lists, so GetChildren and GetAttributes
    /// never return null on a default-constructed node.
    /// </summary>
    public ParseNode()
    {
        isSimple = null;
        label = null;
        child = null;
        children = null!;
        attributes = null!;
        metadata = null;
        text = string.Empty;
        source = string.Empty;
        SetChildren(new List<INode2>());
        SetAttributes(new List<ArrayTypeDescriptor>());
    }

    /// <summary>
    /// Fields are assigned before any property setter runs, because a struct constructor must set
    /// every field before it can call members on this.
    /// </summary>
    ParseNode(in ParserCore.ParsedRange range, NodeFactory factory)
    {
        label = null;
        child = null;
        children = null!;
        attributes = null!;
        metadata = null;
        text = string.Empty;

        source = range.Head.Source;
        isSimple = range.Head.IsSimple;
        // Child is still null here, so the Label setter stores the value instead of throwing.
        Label = range.GetLabel();

        var rangeAttributes = range.GetAttributes();
        SetAttributes(
            rangeAttributes == null ?
                new List<ArrayTypeDescriptor>() :
                new List<ArrayTypeDescriptor>(rangeAttributes));

        Metadata = range.GetMetadata();

        // Counts how many arguments the qualifiers have used so far, so each qualifier and the
        // head take their own consecutive slice. For example, qualifier counts 2 and 1 followed by
        // a head count of 3 give arguments 0–1, then 2, then 3–5.
        int offset = 0;
        if (range.GetQualifiers() != null)
        {
            INode2? previous = null;
            for (int i = 0; i < range.GetQualifiers().Count; i++)
            {
                var item = range.GetQualifiers()[i];

                var node = new ParseNode<T>();
                node.source = item.Source;
                node.isSimple = item.IsSimple;
                // Label and Metadata are set before Child. Setting a non-null Label after Child
                // would throw, and once Child is non-null it clears them, so only the first
                // qualifier node in the chain keeps them.
                node.Label = Label;
                node.Metadata = Metadata;
                node.Child = previous;

                if (item.ArgumentCount == null || range.GetArguments() == null)
                {
                    node.children = new List<INode2>();
                }
                else
                {
                    node.children = new List<INode2>(
                        (IEnumerable<INode2>)range.GetArguments()
                            .Skip(offset)
                            .Take(item.ArgumentCount.Value)
                            .Select(x => Create(in x, factory)));
                }

                // Each qualifier node passes through the factory and becomes the Child of the next
                // one, so the last qualifier is the outermost link.
                previous = (INode2)factory(in node);

                // A qualifier with no argument count uses no arguments, so offset does not move.
                if (item.ArgumentCount.HasValue)
                    offset += item.ArgumentCount.Value;
            }
            // Assigning Child clears this node's own label and metadata, and Label and Metadata
            // then read from the chain.
            Child = previous;
        }

        if (range.Head.ArgumentCount == null || range.GetArguments() == null)
        {
            children = new List<INode2>();
        }
        else
        {
            children = new List<INode2>(
                (IEnumerable<INode2>)range.GetArguments()
                    .Skip(offset)
                    .Take(range.Head.ArgumentCount.Value)
                    .Select(x => Create(in x, factory)));
        }
    }

    /// <summary>
    /// Falls back to the name part that ParserCore.SplitName takes from source, and caches it in
    /// text. The getter is therefore not readonly.
    /// </summary>
    public string Text
    {
        get
        {
            if (text.Length != 0)
                return text;

            if (source.Length != 0)
            {
                ParserCore.SplitName(source.AsSpan(), out var name, out int? _);
                text = name.ToString();
            }
            return text;
        }
    }

    /// <summary>
    /// Replaces source with a plain text name. Such a node has no source to check, so it is marked
    /// simple right away.
    /// </summary>
    public void SetText(string value)
    {
        text = value ?? throw new ArgumentNullException(StringTable4.Get(-661679860));
        source = string.Empty;
        isSimple = true;
    }

    /// <summary>
    /// Source wins when it is set. Otherwise text is shown, formatted together with the child count
    /// when there are children. With neither, the result is the empty source.
    /// </summary>
    public readonly string DisplayName
    {
        get
        {
            string s = source;
            if (s.Length != 0)
                return s;

            string t = text;
            if (t.Length != 0)
            {
                int count = children.Count;
                if (count > 0)
                    return FormattableString.Invariant(FormattableStringFactory.Create(StringTable4.Get(-662079308), t, count));
                return t;
            }

            return s;
        }
    }

    /// <summary>
    /// Setting source clears text, so Text will derive it again, and resets isSimple so it is
    /// computed again from the new source.
    /// </summary>
    public void SetSource(string value)
    {
        source = value ?? throw new ArgumentNullException(StringTable4.Get(-661679847));
        text = string.Empty;
        isSimple = null;
    }

    public bool IsSimple
    {
        get
        {
            bool value = isSimple.GetValueOrDefault();
            if (!isSimple.HasValue)
            {
                value = ComputeIsSimple();
                isSimple = value;
                return value;
            }
            return value;
        }
    }

    /// <summary>
    /// Text-only nodes are always simple. Otherwise a node is simple when the count SplitName finds
    /// in source matches the number of children, for example 2 and 2. With no count, the node is
    /// simple only when it has no children.
    /// </summary>
    readonly bool ComputeIsSimple()
    {
        if (text.Length != 0 && source.Length == 0)
            return true;

        ParserCore.SplitName(source.AsSpan(), out _, out int? count);
        if (!count.HasValue)
            return children.Count == 0;

        return count.Value == children.Count;
    }

    public string? Label
    {
        readonly get => child != null ? child.Label : label;
        set
        {
            // The value goes through Empty.Nullify before the null check.
            value = Empty.Nullify(value);
            // A node with a child cannot hold its own label. Only null may be assigned then.
            if (child != null)
            {
                if (value != null)
                    throw new InvalidOperationException(StringTable4.Get(-661679850));
            }
            label = value;
        }
    }

    public readonly string ShortName => ParserCore.Format(in this, ParserCore.NodeFormat.Short);

    public readonly string FullName => ParserCore.Format(in this, ParserCore.NodeFormat.Full);

    /// <summary>
    /// Linking a child drops this node's own label and metadata, because both are then read from
    /// the child.
    /// </summary>
    public INode2? Child
    {
        readonly get => child;
        set
        {
            child = value;
            if (child != null)
            {
                label = null;
                metadata = null;
            }
        }
    }

    readonly IReadOnlyList<INode2> INode2.Children => GetChildren().ReifyList();

    public readonly IList<INode2> GetChildren() => children;

    /// <summary>
    /// The child count feeds ComputeIsSimple, so a new list makes the cached simplicity stale.
    /// </summary>
    public void SetChildren(IList<INode2> value)
    {
        children = value;
        isSimple = null;
    }

    readonly IReadOnlyList<ArrayTypeDescriptor> INode2.Attributes => GetAttributes().ReifyList();

    public readonly IList<ArrayTypeDescriptor> GetAttributes() => attributes;

    public void SetAttributes(IList<ArrayTypeDescriptor> value)
    {
        attributes = value;
    }

    public AssemblyInfo? Metadata
    {
        // Works like Label: when a child exists, metadata comes from it, and only null may be
        // assigned.
        readonly get => child != null ? child.Metadata : metadata;
        set
        {
            if (child != null && value != null)
                throw new InvalidOperationException(StringTable4.Get(-661679652));
            metadata = value;
        }
    }

    public readonly bool IsLeaf() => child == null;

    public readonly Type NodeType => typeof(T);

    public override readonly bool Equals(object? obj) => obj is ParseNode<T> other && Equals(other);

    public readonly bool Equals(ParseNode<T> other) => ParserCore.AreEqual(in this, in other);

    public override readonly int GetHashCode() => ParserCore.ComputeHashCode(in this);

    public readonly bool TryGetChild([NotNullWhen(true)] INode2? node, INodeKind kind) =>
        ParserCore.TryGetChild(in this, node, kind);

    public readonly int IndexOf(INodeKind kind) => ParserCore.IndexOf(in this, kind);

    public override readonly string ToString() => FullName;

    public readonly string Format(string? format) => ToString(format, null);

    /// <summary>
    /// Null, empty, G and S all give the full form. R and D choose the raw and detailed forms, and
    /// any other format throws FormatException.
    /// </summary>
    public readonly string ToString(string? format, IFormatProvider? formatProvider)
    {
        switch (format)
        {
            case null or "" or "G" or "g" or "S" or "s":
                return FullName;
            case "R" or "r":
                return ToRawString();
            case "D" or "d":
                return ToDetailedString();
            default:
                throw new FormatException(StringTable4.Get(-661679714));
        }
    }

    readonly string ToRawString() => ParserCore.Format(in this, ParserCore.NodeFormat.Raw);

    readonly string ToDetailedString() => ParserCore.Format(in this, ParserCore.NodeFormat.Detailed);

    /// <summary>
    /// Builds the struct from the range, including all qualifier and argument nodes, then lets the
    /// factory wrap it as T.
    /// </summary>
    static T Create(in ParserCore.ParsedRange range, NodeFactory factory)
    {
        var node = new ParseNode<T>(in range, factory);
        return factory(in node);
    }

    static T CreateFromParsed(in ParserCore.ParsedRange range, NodeFactory factory) => Create(in range, factory);

    /// <summary>
    /// A null input returns null, not an exception.
    /// </summary>
    [return: NotNullIfNotNull("input")]
    public static T? Parse(string? input, NodeFactory factory)
    {
        if (input == null)
            return default;
        return ParseSpan(input.AsSpan(), factory);
    }

    /// <summary>
    /// Uses the two-argument ParserCore.Parse, which returns a range directly, unlike the nullable
    /// result of the OrDefault paths.
    /// </summary>
    public static T ParseSpan(ReadOnlySpan<char> input, NodeFactory factory)
    {
        var range = ParserCore.Parse(input, default);
        return Create(in range, factory);
    }

    [return: NotNullIfNotNull("input")]
    public static T? ParseWithSeparator(string? input, string separator, NodeFactory factory)
    {
        ExceptionPolyfills.ThrowIfNull(separator, StringTable4.Get(-662446143));
        if (input != null)
            return ParseSpanWithSeparator(input.AsSpan(), separator.AsSpan(), factory);
        return default;
    }

    public static T ParseSpanWithSeparator(ReadOnlySpan<char> input, ReadOnlySpan<char> separator, NodeFactory factory)
    {
        // A default span is replaced by an empty span backed by string.Empty. Span equality
        // compares reference and length, so the two differ, and ParseSpan passes default for the
        // no-separator case.
        if (separator == default)
            separator = string.Empty.AsSpan();
        var range = ParserCore.Parse(input, separator);
        return Create(in range, factory);
    }

    /// <summary>
    /// A null input turns into an empty span, so the result is false with a null result.
    /// </summary>
    public static bool TryParse([NotNullWhen(true)] string? input, [NotNullWhen(true)] out T? result, NodeFactory factory) =>
        TryParseSpan(input.AsSpan(), out result, factory);

    public static bool TryParseSpan(ReadOnlySpan<char> input, [NotNullWhen(true)] out T? result, NodeFactory factory)
    {
        result = ParseSpanOrDefault(input, factory);
        return result != null;
    }

    public static T? ParseOrDefault(string? input, NodeFactory factory) =>
        ParseSpanOrDefault(input.AsSpan(), factory);

    /// <summary>
    /// Empty input returns null at once. Otherwise the three-argument Parse with false gives a
    /// nullable range, and no value means null.
    /// </summary>
    public static T? ParseSpanOrDefault(ReadOnlySpan<char> input, NodeFactory factory)
    {
        if (input.IsEmpty)
            return default;

        var range = ParserCore.Parse(input, default, false);
        if (range.HasValue)
        {
            var value = range.Value;
            return CreateFromParsed(in value, factory);
        }
        return default;
    }

    /// <summary>
    /// A null separator becomes an empty span, and the OrDefault path rejects that, so the result
    /// is false.
    /// </summary>
    public static bool TryParseWithSeparator(
        [NotNullWhen(true)] string? input,
        [NotNullWhen(true)] string? separator,
        [NotNullWhen(true)] out T? result,
        NodeFactory factory) =>
        TryParseSpanWithSeparator(input.AsSpan(), separator.AsSpan(), out result, factory);

    public static bool TryParseSpanWithSeparator(
        ReadOnlySpan<char> input,
        ReadOnlySpan<char> separator,
        [NotNullWhen(true)] out T? result,
        NodeFactory factory)
    {
        result = ParseSpanWithSeparatorOrDefault(input, separator, factory);
        return result != null;
    }

    public static T? ParseWithSeparatorOrDefault(string? input, string? separator, NodeFactory factory) =>
        ParseSpanWithSeparatorOrDefault(input.AsSpan(), separator.AsSpan(), factory);

    public static T? ParseSpanWithSeparatorOrDefault(ReadOnlySpan<char> input, ReadOnlySpan<char> separator, NodeFactory factory)
    {
        // Unlike ParseSpanWithSeparator, an empty separator here gives null instead of being
        // passed to the parser.
        if (input.IsEmpty || separator.IsEmpty)
            return default;

        var range = ParserCore.Parse(input, separator, false);
        if (range.HasValue)
        {
            var value = range.Value;
            return CreateFromParsed(in value, factory);
        }
        return default;
    }

    /// <summary>
    /// Gets the finished struct by reference and returns the T that callers receive. It is also
    /// used for every nested qualifier and argument node.
    /// </summary>
    public delegate T NodeFactory(in ParseNode<T> node);
}
