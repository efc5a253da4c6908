sealed partial class CharSource
{
    #region Types

    /// <summary>
    /// Determines how to quote a name.
    /// </summary>
    public enum Kind
    {
        /// <summary>
        /// Quotes the name only when it requires quoting.
        /// </summary>
        Default,

        /// <summary>
        /// Never quotes the name.
        /// </summary>
        RawText,

        /// <summary>
        /// Always quotes the name.
        /// </summary>
        ForceEscape
    }

    /// <summary>
    /// Options of a hexadecimal dump.
    /// </summary>
    public enum HexDumpOptions
    {
        /// <summary>
        /// None writes a trailing space after each byte and no alignment. The flags can be
        /// combined.
        /// </summary>
        None = 0,

        /// <summary>
        /// Aligns continuation lines with the first one.
        /// </summary>
        Align = 1,

        /// <summary>
        /// Writes the separating space before each byte instead of after it.
        /// </summary>
        LeadingSpace = 2
    }

    #endregion
}
