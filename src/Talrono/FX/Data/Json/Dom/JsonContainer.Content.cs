using System.Linq;

namespace Talrono.FX.Data.Json.Dom
{
    public abstract partial class JsonContainer
    {
        internal JsonContainer()
        {
        }

        /// <summary>
        /// Gets whether this container holds at least one JSON value.
        /// </summary>
        public bool HasValues => Nodes().OfType<JsonValue>().Any();

        /// <summary>
        /// Containers are equal when they are of the same type and hold equal nodes in the same
        /// order.
        /// </summary>
        internal override bool DeepEquals(JsonNode node)
        {
            var c = node as JsonContainer;
            return
                c != null &&
                c.NodeType == NodeType &&
                Nodes().SequenceEqual(c.Nodes(), JsonNodeEqualityComparer.Instance);
        }

        /// <summary>
        /// The hash takes the values only, so containers that are equal hash alike whatever
        /// whitespace, comments and separators lie between their values.
        /// </summary>
        internal override int GetDeepHashCode()
        {
            int hash = (int)NodeType;
            foreach (var value in Nodes().OfType<JsonValue>())
                hash = hash * 31 + value.GetDeepHashCode();
            return hash;
        }

        internal override int ChildCount()
        {
            return Nodes().Count();
        }
    }
}
