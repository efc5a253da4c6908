/// <summary>
/// A metadata token: the table in the high byte, the row in the low three bytes. The typed row
/// codes (MarkerCode…) convert into it and back, checking the table bits.
/// </summary>
internal readonly struct Token2
{
    readonly uint m_Value;

    public Token2(uint value)
    {
        m_Value = value;
    }

    /// <summary>The token of the given value (table bits and row).</summary>
    public static Token2 FromValue(int value) => new Token2((uint)value);

    /// <summary>The table bits (high byte, in place).</summary>
    public uint GetKind() => m_Value & 0xFF000000u;

    /// <summary>The row number (low three bytes).</summary>
    public int GetRowNumber() => (int)(m_Value & 0x00FFFFFFu);
}
