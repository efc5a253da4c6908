namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// Specifies the type of the JSON node.
    /// </summary>
    public enum JsonNodeType
    {
        /// <summary>
        /// There is no node.
        /// </summary>
        None,

        /// <summary>
        /// Specifies that the node is a <see cref="JsonDocument"/> containing a root node of the node tree.
        /// </summary>
        Document,

        /// <summary>
        /// Specifies that the node is a <see cref="JsonObject"/>.
        /// </summary>
        Object,

        /// <summary>
        /// Specifies that the node is a <see cref="JsonArray"/>.
        /// </summary>
        Array,

        /// <summary>
        /// Specifies that the node is a <see cref="JsonName"/>.
        /// </summary>
        Name,

        /// <summary>
        /// Specifies that the node is a <see cref="JsonNameSeparator"/>.
        /// </summary>
        NameSeparator,

        /// <summary>
        /// Specifies that the node is a <see cref="JsonValueSeparator"/>.
        /// </summary>
        ValueSeparator,

        /// <summary>
        /// Specifies that the node is a <see cref="JsonText"/>.
        /// </summary>
        Text,

        /// <summary>
        /// Specifies that the node is a <see cref="JsonComment"/>.
        /// </summary>
        Comment,

        /// <summary>
        /// Specifies that the node is a <see cref="JsonPrimitive"/>.
        /// </summary>
        Primitive
    }
}
