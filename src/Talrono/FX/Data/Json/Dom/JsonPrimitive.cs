using System;

namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// Represents a Json primitive value.
    /// </summary>
    public sealed partial class JsonPrimitive
        :
        JsonValue
    {
        /// <summary>
        /// Holds the raw JSON text of the value, such as a quoted, escaped string or a number
        /// literal, not the decoded value.
        /// </summary>
        string content;

        /// <summary>
        /// Initializes a new instance of a <see cref="JsonPrimitive"/> class from a primitive value.
        /// </summary>
        /// <param name="value">A value to initialize the instance content with.</param>
        public JsonPrimitive(object value)
        {
            content = JsonConvert.ToString(value);
        }

        /// <summary>
        /// Initializes a new instance of a <see cref="JsonPrimitive"/> class from a <see cref="String"/> value.
        /// </summary>
        /// <param name="value">A string value to initialize <see cref="JsonPrimitive"/> with.</param>
        public JsonPrimitive(string value)
        {
            // A null string is stored as a fixed literal rather than as an encoded string.
            if (value == null)
                content = StringDecoder.Decode(1979809649);
            else
                content = JsonConvert.EncodeString(value);
        }

        /// <summary>
        /// Initializes a new instance of a <see cref="JsonPrimitive"/> class from a <see cref="Int32"/> value.
        /// </summary>
        /// <param name="value">An integer value to initialize <see cref="JsonPrimitive"/> with.</param>
        public JsonPrimitive(int value)
        {
            content = JsonConvert.ToString(value);
        }

        /// <summary>
        /// Initializes a new instance of a <see cref="JsonPrimitive"/> class from an existing <see cref="JsonPrimitive"/>.
        /// </summary>
        /// <param name="other">A <see cref="JsonPrimitive"/> object to initialize <see cref="JsonPrimitive"/> with.</param>
        public JsonPrimitive(JsonPrimitive other)
        {
            if (other == null)
                throw new ArgumentNullException(StringDecoder.Decode(1979809636));
            content = other.content;
        }

        internal static JsonPrimitive CreateRaw(string rawContent)
        {
            if (rawContent == null)
                throw new ArgumentNullException(StringDecoder.Decode(1979809643));
            // Bypasses encoding; the caller must pass text that is already valid JSON.
            return new JsonPrimitive() { content = rawContent };
        }

        public override JsonNodeType NodeType
        {
            get { return JsonNodeType.Primitive; }
        }

        /// <summary>
        /// Gets or sets the current primitive content as a raw Json string.
        /// </summary>
        public string Content
        {
            get { return content; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(StringDecoder.Decode(1979809630));

                // Assigning equal content raises no change events.
                if (string.Equals(content, value, StringComparison.Ordinal))
                    return;

                // The first call may veto or prepare the change; the second notification fires
                // only after the new content is in place.
                bool notify = this.NotifyChanging(this, JsonNodeChangeEventArgs.Value);
                content = value;
                if (notify)
                    NotifyChanged(this, JsonNodeChangeEventArgs.Value);
            }
        }

        internal override JsonNode DeepClone()
        {
            return new JsonPrimitive(this);
        }

        /// <summary>
        /// Primitives compare equal only when their raw content matches ordinally, so the number
        /// literals 1 and 1.0 are not equal.
        /// </summary>
        internal override bool DeepEquals(JsonNode other)
        {
            if (other == this)
                return true;

            var x = other as JsonPrimitive;
            if (x != null)
                return string.Equals(content, x.content, StringComparison.Ordinal);

            return false;
        }

        internal override int GetDeepHashCode()
        {
            return content != null ? content.GetHashCode() : 0;
        }

        public override string ToString()
        {
            // Quoted strings are decoded for display; other literals are returned as written.
            if (JsonConvert.IsQuotedString(content))
                return JsonConvert.DecodeString(content);
            return content;
        }

        /// <summary>
        /// Serializes the current node to a specified instance of <see cref="JsonWriter"/>.
        /// </summary>
        /// <param name="writer">A <see cref="JsonWriter"/> instance to write this <see cref="JsonNode"/> to.</param>
        public override void WriteTo(JsonWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(StringDecoder.Decode(1979809605));
            writer.WritePrimitive(content);
        }

        /// <summary>
        /// Creates a new instance of <see cref="JsonPrimitive"/> from a primitive value.
        /// </summary>
        /// <param name="value">A primitive value to initialize <see cref="JsonPrimitive"/> with.</param>
        /// <returns>A <see cref="JsonPrimitive"/> instance initialized from a specified value.</returns>
        public static implicit operator JsonPrimitive(int value)
        {
            return new JsonPrimitive(value);
        }

        /// <summary>
        /// Creates a new instance of <see cref="JsonPrimitive"/> from a <see cref="String"/> value.
        /// </summary>
        /// <param name="value">A <see cref="String"/> value to initialize <see cref="JsonPrimitive"/> with.</param>
        /// <returns>A <see cref="JsonPrimitive"/> instance initialized from a specified value.</returns>
        public static implicit operator JsonPrimitive(string value)
        {
            return new JsonPrimitive(value);
        }
    }
}
