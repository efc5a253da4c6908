namespace Talrono.FX.Data.Json.Dom {
    using System;

    /// <summary>
    /// Represents a JSON name-value separator.
    /// </summary>
    public sealed class JsonNameSeparator : JsonNode {
        #region JsonNode Overrides

        /// <summary>
        /// Gets the <see cref="JsonNodeType"/> of this node.
        /// </summary>
        public override JsonNodeType NodeType {
            get { return JsonNodeType.NameSeparator; }
        }

        #endregion

        internal override JsonNode DeepClone() {
            // The separator has no state, so a fresh instance is a full copy.
            return new JsonNameSeparator();
        }

        internal override bool DeepEquals(JsonNode node) {
            // Every name separator equals every other.
            return node is JsonNameSeparator;
        }

        internal override int GetDeepHashCode() {
            // A constant hash matches DeepEquals, where all separators are equal.
            return 0;
        }

        /// <summary>
        /// Write the current node to a <see cref="JsonWriter"/>.
        /// </summary>
        /// <param name="writer">
        ///     A <see cref="JsonWriter"/> into which this method will write.
        /// </param>
        public override void WriteTo(JsonWriter writer) {
            if (writer == null)
                throw new ArgumentNullException("writer");

            writer.WriteNameSeparator();
        }

        /// <summary>
        /// Returns the JSON name separator.
        /// </summary>
        /// <returns>
        /// The JSON name separator, i.e. colon.
        /// </returns>
        public override string ToString() {
            return ":";
        }
    }
}
