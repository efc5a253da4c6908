namespace Talrono.FX.Data.Json.Dom {
    using System;

    public abstract partial class JsonElement {
        /// <summary>
        /// Copies the element with a copy of each of its child nodes.
        /// </summary>
        internal override JsonNode DeepClone() {
            var copy = (JsonElement)Activator.CreateInstance(GetType());
            foreach (var node in Nodes())
                copy.AppendNode(node.DeepClone());
            return copy;
        }

        /// <summary>
        /// Called when the reader reaches the end token of this element. Only the start of an
        /// element is kept as its line information, so there is nothing to record here.
        /// </summary>
        internal void OnObjectCompleted(IJsonLineInfo lineInfo) {
        }

        #region Range helpers

        /// <summary>
        /// The nodes between a separator and the first node of the range belong to the range.
        /// </summary>
        static bool ContinueRange(JsonNode node, JsonNode firstNode, JsonValueSeparator separator) {
            return node != firstNode;
        }

        /// <summary>
        /// The nodes between the last node of the range and the separator after it belong to the
        /// range.
        /// </summary>
        static bool ContinueAfterNode(JsonNode node, JsonNode firstNode, JsonValueSeparator separator) {
            return node != separator;
        }

        static JsonText AsJsonText(JsonNode node) {
            return node as JsonText;
        }

        static JsonText AsTextAfterNode(JsonNode node) {
            return node as JsonText;
        }

        static bool IsWhitespaceText(JsonText text) {
            return text != null && text.IsWhitespace;
        }

        static bool IsTextWhitespace(JsonText text) {
            return text != null && text.IsWhitespace;
        }

        #endregion
    }
}
