namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// Specifies a node change for <see cref="JsonNode.Changed"/> event.
    /// </summary>
    public enum JsonNodeChange
    {
        /// <summary>
        /// Specifies that a node was added to the node tree.
        /// </summary>
        Add,

        /// <summary>
        /// Specifies that a node was removed from the node tree.
        /// </summary>
        Remove,

        /// <summary>
        /// Specifies that a node name was changed.
        /// </summary>
        Name,

        /// <summary>
        /// Specifies that a node value was changed.
        /// </summary>
        Value,

        /// <summary>
        /// Specifies that a node kind was changed.
        /// Currently used only in conjunction with <see cref="JsonComment"/> class.
        /// </summary>
        Kind,
    }
}
