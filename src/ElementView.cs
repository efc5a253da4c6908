/*
 * A small view over one metadata element, holding an assembly reader and a kind stored as an int.
 * Through the reader's tables it reads the parent token, the blob index, the decoded generic
 * signature and the row range.
 */
using System.Collections.Immutable;

readonly struct ElementView
{
    readonly AssemblyReader _reader;

    /// <summary>
    /// The kind is stored as an int and converted back through GetKind on every read.
    /// </summary>
    readonly int _kind;

    internal ElementView(AssemblyReader reader, IndexKind kind)
    {
        _reader = reader;
        _kind = kind.ToInt32();
    }

    private IndexKind GetKind() =>
        IndexKind.FromInt32(_kind);

    public Token2 ReadAddress() =>
        _reader.Tables.GetParentToken(GetKind());

    public GuidRef ReadOffset() =>
        _reader.Tables.GetChildIndex(GetKind());

    public ImmutableArray<TType> Decode<TType, TGenericContext>(ITypeMap<TType, TGenericContext> map, TGenericContext context)
    {
        var resolution = new GenericResolution<TType, TGenericContext>(map, _reader, context);
        // The blob at ReadOffset is passed by ref to the resolution, which resolves it through the
        // caller's type map and context into an immutable array.
        var blob = _reader.GetBlobReader(ReadOffset());
        return resolution.Resolve(ref blob);
    }

    public SpanRange ReadRange() =>
        new(_reader, (Token2)GetKind());
}
