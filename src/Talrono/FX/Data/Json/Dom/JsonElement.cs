/*
 * Helpers for JSON elements: navigation, line-number annotations and scans over the formatting
 * nodes around child values. AncestorsAndSelf yields this element and then its ancestors, and
 * AddLineInfoFrom annotates it only when the reader has a position. The content helpers take a
 * sibling sequence from a node's GetNodesBeforeSelfWithSelf and classify separators, whitespace
 * text and comments, stopping at the first node that breaks their pattern.
 */
namespace Talrono.FX.Data.Json.Dom {
    using Talrono.FX.Collections.Generic;
    using Talrono.FX.Linq;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Represents a JSON element.
    /// </summary>
    public abstract partial class JsonElement : JsonValue {
        #region Navigation

        /// <summary>
        /// Returns a collection of elements that contain this element, and this element.
        /// </summary>
        /// <returns>A collection of elements that contain this element, and this element.</returns>
        public IEnumerable<JsonElement> AncestorsAndSelf() {
            // This element comes first, so the sequence is never empty even for a root.
            yield return this;

            foreach (var ancestor in Ancestors())
                yield return ancestor;
        }

        #endregion

        #region Annotations

        internal void AddLineInfo(int lineNumber, int linePosition) {
            AddAnnotation(new LineInfoAnnotation(lineNumber, linePosition));
        }

        internal void AddLineInfoFrom(IJsonLineInfo lineInfo) {
            // A null source, or one without line info, adds no annotation.
            if (lineInfo != null && lineInfo.HasLineInfo)
                AddLineInfo(lineInfo.LineNumber, lineInfo.LinePosition);
        }

        #endregion

        #region Content

        internal IEnumerable<JsonNode> GetNodesBefore(JsonNode node) {
            // A null node means "start from the last child"; an element with no children yields an
            // empty sequence.
            if (node == null) {
                node = LastNode;
                if (node == null)
                    return Enumerable.Empty<JsonNode>();
            }

            return node.GetNodesBeforeSelfWithSelf();
        }

        internal bool IsTrailingWhitespaceOnly() {
            // Only elements that hold at least one value child can report true.
            if (!
                Nodes().OfType<JsonValue>().Any()
                )
                return false;

            // The scan starts at the last node: a value separator found before any other stopping
            // node gives false. Non-whitespace text, or a node that is neither text nor a comment,
            // ends the scan with true.
            foreach (var node in LastNode.GetNodesBeforeSelfWithSelf()) {
                if (node is JsonValueSeparator)
                    return false;

                var text = node as JsonText;
                if (text != null) {
                    if (!text.IsWhitespace)
                        break;
                }
                else {
                    if (!(node is JsonComment))
                        break;
                }
            }

            return true;
        }

        internal static IEnumerable<JsonNode> NodeRange(JsonNode firstNode, JsonNode lastNode) {
            // The last value separator before firstNode is used first. If none exists, the first
            // one after lastNode is used instead.
            var separator = firstNode.NodesBeforeSelf().OfType<JsonValueSeparator>().LastOrDefault();
            if (separator != null) {
                yield return separator;

                foreach (var node in separator.NodesAfterSelf().TakeWhile(x => ContinueRange(x, firstNode, separator)))
                    yield return node;

                foreach (var text in separator.GetNodesBeforeSelf().Select(AsJsonText).TakeWhile(IsWhitespaceText))
                    yield return text;
            }
            else {
                separator = lastNode.NodesAfterSelf().OfType<JsonValueSeparator>().FirstOrDefault();
                if (separator == null)
                    yield break;

                yield return separator;

                foreach (var node in lastNode.NodesAfterSelf().TakeWhile(x => ContinueAfterNode(x, firstNode, separator)))
                    yield return node;

                foreach (var text in separator.NodesAfterSelf().Select(AsTextAfterNode).TakeWhile(IsTextWhitespace))
                    yield return text;
            }
        }

        /// <summary>
        /// This returns the last comment, moved forward over whitespace text after it. For a
        /// comment followed by a newline text, that text node is returned. Without any text that
        /// has a newline, the result is null.
        /// </summary>
        internal static JsonNode FindTrailingComment(IEnumerable<JsonNode> beginningNodes) {
            JsonNode n = null;

            bool hasNewLine = false;
            bool hasComment = false;

            foreach (var node in beginningNodes) {
                if (node is JsonComment) {
                    n = node;
                    hasComment = true;
                    continue;
                }

                var result = node as JsonText;
                if (result == null)
                    break;
                if (!hasNewLine && result.HasNewLine)
                    hasNewLine = true;

                if (hasComment) {
                    if (!result.IsWhitespace)
                        break;

                    n = node;
                }
            }

            if (!hasNewLine)
                return null;
            return n;
        }

        /// <summary>
        /// Only the run of leading whitespace text is joined, and null is returned when nothing
        /// matched, never an empty string.
        /// </summary>
        internal static string ReadWhitespace(IEnumerable<JsonNode> beginningNodes) {
            var sb = new StringBuilder();

            foreach (var node in beginningNodes) {
                var text = node as JsonText;
                if (text == null)
                    break;
                if (!text.IsWhitespace)
                    break;
                sb.Append(text.Value);
            }

            return sb.Length == 0 ? null : sb.ToString();
        }

        #endregion
    }
}
