/// <summary>
/// Shared literals for composing labels. ExceptionControl puts the arrow between nested exception
/// messages.
/// </summary>
internal static class SR
{
    /// <summary>
    /// Two spaces.
    /// </summary>
    public const string FieldSeparator = "  ";

    /// <summary>
    /// Ellipsis character.
    /// </summary>
    public const string EllipsisChar = "\u2026";

    /// <summary>
    /// Three dot ellipsis.
    /// </summary>
    public const string ThreeDotEllipsis = "...";

    /// <summary>
    /// Rightwards arrow.
    /// </summary>
    public const string RightwardsArrow = "\u2192";

    /// <summary>
    /// Colon suffix.
    /// </summary>
    public const string ColonSuffix = ":";
}
