/// <summary>
/// Checks a row number before a typed row code (MarkerCode…) takes it.
/// </summary>
internal static class RangeValidator
{
    /// <summary>
    /// A row number fits the low three bytes of a metadata token.
    /// </summary>
    public static bool IsValidRowNumber(int value) => (uint)value <= 0x00FFFFFFu;
}
