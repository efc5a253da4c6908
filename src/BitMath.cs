/// <summary>
/// Bit and alignment arithmetic.
/// </summary>
static class BitMath
{
    /// <summary>
    /// The smallest value at or above <paramref name="value"/> that leaves <paramref name="remainder"/>
    /// when divided by <paramref name="alignment"/>: AlignUp(40, 32, 0) is 64.
    /// </summary>
    public static int AlignUp(int value, int alignment, int remainder)
    {
        int offset = (value - remainder) % alignment;
        if (offset < 0)
            offset += alignment;
        return offset == 0 ? value : value + alignment - offset;
    }
}
