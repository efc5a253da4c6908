using System;
using System.Runtime.CompilerServices;
using System.Text;

struct CardCode :
    IEquatable<CardCode>
{
    /// <summary>
    /// Constructs a card code instance.
    /// </summary>
    /// <param name="value">Raw value that represents a card code.</param>
    public CardCode(byte value)
    {
        m_Value = value;
    }

    readonly byte m_Value;

    /// <summary>
    /// Gets a raw value that represents a card code.
    /// </summary>
    public byte GetRawValue() => m_Value;

    /// <summary>
    /// Gets the rank held in the low four bits, or the default rank when they hold a suit.
    /// </summary>
    public RankCode GetRank()
    {
        // Low nibble values 0-5 and 9 are ranks; 6-8 and 10-15 are suits. For example, 0x19 gives
        // rank 9, and 0x07 gives suit 7.
        int k = m_Value & 0x0f;
        if (k <= 5 || k == 9)
        {
            return (RankCode)k;
        }
        else
        {
            return default(RankCode);
        }
    }

    /// <summary>
    /// Gets the suit held in the low four bits, or the default suit when they hold a rank.
    /// </summary>
    public SuitCode GetSuit()
    {
        int k = m_Value & 0x0f;
        // This must stay the same test as in GetRank, so each low nibble yields exactly one of a
        // rank or a suit.
        if (k <= 5 || k == 9)
        {
            return default(SuitCode);
        }
        else
        {
            return (SuitCode)k;
        }
    }

    /// <summary>
    /// Gets the modifier bits held in the high four bits.
    /// </summary>
    public ModifierCode GetModifier() => (ModifierCode)(m_Value & 0xf0);

    /// <summary>
    /// The bits 0x40, 0x20 and 0x10 each lie in the high nibble, so they are also part of
    /// GetModifier's result.
    /// </summary>
    public bool HasExtendedFlag() => (m_Value & 0x40) != 0;

    public bool HasSecondaryFlag() => (m_Value & 0x20) != 0;

    public bool HasPrimaryFlag() => (m_Value & 0x10) != 0;

    /// <summary>
    /// Gets a value indicating whether this instance is equal to a specific object.
    /// </summary>
    /// <param name="obj">The object to compare.</param>
    /// <returns></returns>
    public override bool Equals(object obj) => obj is CardCode b && Equals(b);

    /// <summary>
    /// Gets a value indicating whether the given instance is equal to the current one.
    /// </summary>
    /// <param name="other">The object to compare.</param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool Equals(CardCode other) => m_Value == other.m_Value;

    /// <summary>
    /// Gets the hash code of this instance.
    /// </summary>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override int GetHashCode() => m_Value;

    /// <summary>
    /// Compares two card codes for equality.
    /// </summary>
    /// <param name="a">The left-hand card code.</param>
    /// <param name="b">The right-hand card code.</param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator ==(CardCode a, CardCode b) => a.m_Value == b.m_Value;

    /// <summary>
    /// Compares two card codes for inequality.
    /// </summary>
    /// <param name="a">The left-hand card code.</param>
    /// <param name="b">The right-hand card code.</param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool operator !=(CardCode a, CardCode b) => a.m_Value != b.m_Value;

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();

        // For a rank code the suit is the default, so its name is written first, and then a comma
        // and the rank follow.
        sb.Append(GetSuit().ToString());
        if (GetSuit() == default(SuitCode))
        {
            sb.Append(',');
            sb.Append(GetRank().ToString());
        }

        // A zero high nibble adds nothing. Any set bits are appended through the enum's own
        // ToString.
        if (GetModifier() != default(ModifierCode))
        {
            sb.Append(',');
            sb.Append(GetModifier().ToString());
        }

        return sb.ToString();
    }
}
