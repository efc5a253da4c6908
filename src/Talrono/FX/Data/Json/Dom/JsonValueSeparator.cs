/*
 * A comma node in the tree that carries no data and has no children. It prints as "," and writes
 * itself through the writer's value-separator call.
 */
using System;

namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// Represents a value separator in a JSON node tree.
    /// </summary>
    public sealed class JsonValueSeparator : JsonNode
    {
        /// <inheritdoc/>
        public override JsonNodeType NodeType
        {
            get { return JsonNodeType.ValueSeparator; }
        }

        /// <inheritdoc/>
        public override void WriteTo(JsonWriter writer)
        {
            // A null writer throws before anything is written.
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            writer.WriteValueSeparator();
        }

        /// <inheritdoc/>
        public override String ToString()
        {
            return ",";
        }

        internal override JsonNode DeepClone()
        {
            return new JsonValueSeparator();
        }

        /// <summary>
        /// Any two separators compare equal because the type alone identifies the node, and a clone
        /// is simply a fresh instance.
        /// </summary>
        internal override bool DeepEquals(JsonNode rhs)
        {
            return rhs is JsonValueSeparator;
        }

        internal override int ChildCount()
        {
            return 0;
        }
    }
}
