using System;

namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// Represents a JSON comment.
	/// <para>Specification: <see href="http://www.ecma-international.org/publications/standards/Ecma-404.htm">Standard ECMA-404: The JSON Data Interchange Format</see>.</para>
    /// </summary>
    public class JsonComment : JsonNode
    {
        string f_Value;
        JsonCommentKind f_Kind;

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonComment"/> class.
        /// </summary>
        /// <param name="value">The value of the comment.</param>
        /// <param name="kind">The kind of the comment.</param>
        public JsonComment(string value, JsonCommentKind kind)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            // Only the kinds from Inline to Line are valid. Any other enum value is rejected here
            // and in the Kind setter, so WriteTo always finds a matching case.
            if (kind < JsonCommentKind.Inline || kind > JsonCommentKind.Line)
                throw new ArgumentOutOfRangeException(nameof(kind));

            f_Value = value;
            f_Kind = kind;
        }

        /// <summary>
        /// Gets or sets the value of this <see cref="JsonComment"/>.
        /// </summary>
        public string Value
        {
            get { return f_Value; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                // Setting a value that is ordinally equal to the current one does nothing and
                // raises no change events.
                if (String.Equals(f_Value, value, StringComparison.Ordinal))
                    return;

                // The changing event is raised before the field is written, and the changed event
                // after it. The changed event fires only when the changing notification reported
                // listeners.
                bool notify = NotifyChanging(this, JsonNodeChangeEventArgs.Value);
                f_Value = value;
                if (notify)
                    NotifyChanged(this, JsonNodeChangeEventArgs.Value);
            }
        }

        /// <summary>
        /// Gets or sets the kind of this <see cref="JsonComment"/>.
        /// </summary>
        public JsonCommentKind Kind
        {
            get { return f_Kind; }
            set
            {
                if (value < JsonCommentKind.Inline || value > JsonCommentKind.Line)
                    throw new ArgumentOutOfRangeException(nameof(value));
                if (f_Kind == value) return;

                bool notify = NotifyChanging(this, JsonNodeChangeEventArgs.Kind);
                f_Kind = value;
                if (notify)
                    NotifyChanged(this, JsonNodeChangeEventArgs.Kind);
            }
        }

        /// <summary>
        /// Gets the type of the current JSON node.
        /// </summary>
        public override JsonNodeType NodeType => JsonNodeType.Comment;

        internal override JsonNode DeepClone()
        {
            return new JsonComment(f_Value, f_Kind);
        }

        /// <summary>
        /// The hash combines the same two fields that DeepEquals compares, so deeply equal comments
        /// hash alike.
        /// </summary>
        internal override int GetDeepHashCode() => f_Value.GetHashCode() ^ f_Kind.GetHashCode();

        internal override bool DeepEquals(JsonNode node)
        {
            var n = node as JsonComment;
            return n != null &&
                f_Kind == n.f_Kind &&
                f_Value.Equals(n.f_Value, StringComparison.Ordinal);
        }

        /// <summary>
        /// Writes this <see cref="JsonComment"/> to a <see cref="JsonWriter"/>.
        /// </summary>
        /// <param name="writer">A <see cref="JsonWriter"/> into which this method will write.</param>
        public override void WriteTo(JsonWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            switch (f_Kind)
            {
                case JsonCommentKind.Inline:
                    writer.WriteInlineComment(f_Value);
                    break;

                case JsonCommentKind.Line:
                    writer.WriteLineComment(f_Value);
                    break;
            }
        }
    }
}
