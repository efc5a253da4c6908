/// <summary>
/// A code packed as a kind tag (one byte) and a value: the form into which the typed codes
/// (GuidRef, MarkerCode, StatusCode4…) convert, and from which each converts back only when the
/// tag is its own.
/// </summary>
internal readonly struct PackedCode2
{
    readonly byte m_Tag;
    readonly int m_Value;

    public PackedCode2(byte tag, int value)
    {
        m_Tag = tag;
        m_Value = value;
    }

    public byte GetTag() => m_Tag;

    public int GetValue() => m_Value;
}
