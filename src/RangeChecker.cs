/// <summary>
/// Range checks of metadata token parts.
/// </summary>
internal static class RangeChecker
{
    /// <summary>
    /// True for a row number that fits the 24 row bits of a token.
    /// </summary>
    public static bool IsValidRow(int row)
    {
        return (row & ~0x00FFFFFF) == 0;
    }
}
