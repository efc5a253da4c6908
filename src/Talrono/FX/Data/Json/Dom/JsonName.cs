namespace Talrono.FX.Data.Json.Dom {
    using System;

    /// <summary>
    /// Represents a JSON key value.
    /// </summary>
    public sealed partial class JsonName : JsonNode {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        string _value;

        /// <summary>
        /// Instantiates a new instance of <see cref="JsonName"/> class.
        /// </summary>
        /// <param name="name">The JSON key string.</param>
        public JsonName(string name) {
            if (name == null)
                throw new ArgumentNullException("name");

            // The key is kept in encoded form. Content and WriteTo use this form, and ToString
            // decodes it.
            _value = JsonConvert.EncodeString(name);
        }

        /// <summary>
        /// Instantiates a new instance of <see cref="JsonName"/> class
        /// as a copy of another node.
        /// </summary>
        /// <param name="other">The node to copy.</param>
        public JsonName(JsonName other) {
            if (other == null)
                throw new ArgumentNullException("other");

            // The stored form is copied as is and is not encoded again.
            _value = other._value;
        }

        internal static JsonName FromRawValue(string content) {
            // The content is stored unchanged and does not go through EncodeString.
            return new JsonName {
                _value = content
            };
        }

        #region JsonNode Overrides

        /// <summary>
        /// Gets the <see cref="JsonNodeType"/> of this node.
        /// </summary>
        public override JsonNodeType NodeType {
            get { return JsonNodeType.Name; }
        }

        #endregion

        #region Content

        /// <summary>
        /// Gets or sets the key string of this <see cref="JsonNode"/>.
        /// </summary>
        public string Content {
            get { return _value; }
            set {
                if (value == null)
                    throw new ArgumentNullException("value");

                // Ordinal comparison. Setting an equal string raises no notifications.
                if (String.Equals(_value, value, StringComparison.Ordinal))
                    return;

                bool changing = NotifyChanging(this, JsonNodeChangeEventArgs.Value);
                _value = value;
                // Changed is raised only when the Changing notification returned true.
                if (changing)
                    NotifyChanged(this, JsonNodeChangeEventArgs.Value);
            }
        }

        #endregion

        internal override JsonNode DeepClone() {
            return new JsonName(this);
        }

        internal override bool DeepEquals(JsonNode node) {
            var n = node as JsonName;
            // Compares stored forms ordinally, matching ComputeHash.
            if (n != null)
                return _value.Equals(n._value, StringComparison.Ordinal);

            return false;
        }

        internal override int GetDeepHashCode() {
            return _value.GetHashCode();
        }

        /// <summary>
        /// Returns the JSON key string for this instance.
        /// </summary>
        /// <returns>
        /// The JSON key string for this instance.
        /// </returns>
        public override string ToString() {
            return JsonConvert.DecodeString(_value);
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

            writer.WriteName(_value);
        }

        /// <summary>
        /// Performs an implicit conversion from 
        /// <see cref="JsonName"/> to <see cref="String"/>.
        /// </summary>
        /// <param name="value">A JSON key string.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator string(JsonName value) {
            // A null name converts to null.
            return value?.ToString();
        }

        /// <summary>
        /// Performs an implicit conversion from 
        /// <see cref="String"/> to <see cref="JsonName"/>.
        /// </summary>
        /// <param name="value">A JSON key string.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator JsonName(string value) {
            // Null converts to null. Other strings are encoded through the constructor.
            return value != null ? new JsonName(value) : null;
        }
    }
}
