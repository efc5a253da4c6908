/// <summary>
/// A metadata token in its 32-bit form: the table number in the top byte, the row in the low 24
/// bits.
/// </summary>
internal readonly struct LongToken
{
    private readonly uint value;

    public LongToken(uint value)
    {
        this.value = value;
    }

    /// <summary>
    /// The table bits of the token (its top byte, in place).
    /// </summary>
    public uint GetTableBits()
    {
        return value & 0xFF000000U;
    }

    /// <summary>
    /// The row of the token.
    /// </summary>
    public int GetRow()
    {
        return (int)(value & 0x00FFFFFFU);
    }
}
