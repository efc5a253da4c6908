/*
 * Wraps a 32-bit key that converts to and from a PackedCode2 tag and value pair, while equality
 * and hashing compare the key alone.
 */
using System;

[Marker]
struct GuidRef : IEquatable<GuidRef>
{
    readonly uint m_Key;

    GuidRef(uint key)
    {
        m_Key = key;
    }

    /// <summary>
    /// Key bit 31 moves to tag bit 7, the tag's low seven bits are set to 113 and the key's low 29
    /// bits become the value, so key 0x80000005 gives tag 241 and value 5.
    /// </summary>
    public static implicit operator PackedCode2(GuidRef key)
    {
        (byte tb, int rid) =
            ((byte)((key.m_Key & 0x80000000u) >> 24 | 113u),
             (int)(key.m_Key & 0x1FFFFFFFu));
        return new PackedCode2(tb, rid);
    }

    /// <summary>
    /// Tags whose low seven bits are not 113 throw; otherwise tag 241 with value 5 restores key
    /// 0x80000005.
    /// </summary>
    public static explicit operator GuidRef(PackedCode2 @ref)
    {
        if ((@ref.GetTag() & 127) != 113)
            ErrorThrower.ThrowInvalidCast();

        return new GuidRef((@ref.GetTag() & 128u) << 24 | (uint)@ref.GetValue());
    }

    public override bool Equals(object obj) => (obj is GuidRef) && Equals((GuidRef)obj);

    public bool Equals(GuidRef other) => m_Key == other.m_Key;

    public override int GetHashCode() => (int)m_Key;

    public static bool operator ==(GuidRef x, GuidRef y) => x.Equals(y);
    public static bool operator !=(GuidRef x, GuidRef y) => !x.Equals(y);
}
