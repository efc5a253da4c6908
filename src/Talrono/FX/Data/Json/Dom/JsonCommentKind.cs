namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// Specifies the kind of the JSON comment.
    /// </summary>
    public enum JsonCommentKind
    {
        /// <summary>
        /// The inline comment.
        /// </summary>
        Inline,

        /// <summary>
        /// The line comment.
        /// </summary>
        Line
    }
}
