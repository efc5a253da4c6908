/*
 * Adapts JsonNode structural comparison to both the generic and non-generic equality comparer
 * interfaces, so nodes compare by content, not by reference. The object overloads cast, reject
 * non-JsonNode arguments, then delegate to the typed overloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Talrono.FX.Data.Json.Dom
{
    public sealed class JsonNodeEqualityComparer
        :
        IEqualityComparer,
        IEqualityComparer<JsonNode>
    {
        /// <summary>
        /// The comparer holds no state, so a single shared instance serves every caller.
        /// </summary>
        internal static readonly JsonNodeEqualityComparer Instance = new JsonNodeEqualityComparer();

        public bool Equals(JsonNode x, JsonNode y)
        {
            return JsonNode.DeepEquals(x, y);
        }

        public int GetHashCode(JsonNode obj)
        {
            // Null hashes to 0 instead of throwing.
            return obj == null ? 0 : obj.GetDeepHashCode();
        }

        bool IEqualityComparer.Equals(object x, object y)
        {
            JsonNode nodeX = x as JsonNode;
            // A null argument passes through as null; only a non-null value of another type is
            // rejected.
            if (nodeX == null && x != null)
                throw new ArgumentException(string.Format(DomResourceStrings.GetMessage1(), typeof(JsonNode)), StringDecoder.Decode(1979809045));
            JsonNode nodeY = y as JsonNode;
            if (nodeY == null && y != null)
                throw new ArgumentException(string.Format(DomResourceStrings.GetMessage1(), typeof(JsonNode)), StringDecoder.Decode(1979809048));
            return Equals(nodeX, nodeY);
        }

        int IEqualityComparer.GetHashCode(object obj)
        {
            JsonNode node = obj as JsonNode;
            if (node == null && obj != null)
                throw new ArgumentException(string.Format(DomResourceStrings.GetMessage1(), typeof(JsonNode)), StringDecoder.Decode(1979809039));
            return GetHashCode(node);
        }
    }
}
