/// <summary>
/// Tells <see cref="JsonEscaper"/> which characters beyond its escape tables to escape.
/// </summary>
enum JsonEscaping
{
    /// <summary>
    /// Text hosted in a JSON string: the table characters and the named line separators.
    /// </summary>
    HostedText,

    /// <summary>
    /// Every character at or above 128 as well, as \uXXXX.
    /// </summary>
    All,

    /// <summary>
    /// Text inside an HTML CDATA block: quotes are escaped as \uXXXX instead of with a backslash.
    /// </summary>
    HtmlCData,
}
