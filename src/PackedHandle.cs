/// <summary>
/// A row of a metadata table: the table's kind and the row number, where row 0 stands for none.
/// </summary>
internal readonly struct PackedHandle
{
    readonly HandleKind m_Kind;
    readonly uint m_Offset;

    public PackedHandle(HandleKind kind, int offset)
    {
        m_Kind = kind;
        m_Offset = (uint)offset;
    }

    public static PackedHandle Create(HandleKind kind, int offset) => new PackedHandle(kind, offset);

    public HandleKind GetKind() => m_Kind;

    public uint GetOffset() => m_Offset;

    /// <summary>
    /// The kind in the high byte and the row in the low three bytes, as one integer.
    /// </summary>
    public int GetRawInt() => (int)((uint)m_Kind << 24 | m_Offset & 0xFFFFFF);

    public static bool operator ==(PackedHandle left, PackedHandle right) =>
        left.m_Kind == right.m_Kind && left.m_Offset == right.m_Offset;

    public static bool operator !=(PackedHandle left, PackedHandle right) => !(left == right);

    public override bool Equals(object? obj) => obj is PackedHandle other && this == other;

    public override int GetHashCode() => GetRawInt();
}
