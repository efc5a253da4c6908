using System;
using System.Diagnostics;

namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// JSON whitespace.
    /// </summary>
    [DebuggerDisplay("JsonText {Value}")]
    public sealed class JsonText
        :
        JsonNode
    {
        /// <summary>
        /// Never null: every constructor and the setter reject null, which GetDeepHashCode depends
        /// on.
        /// </summary>
        string text;

        public JsonText(string value)
        {
            if (value == null)
                throw new ArgumentNullException(StringDecoder.Decode(1979809713));
            text = value;
        }

        public JsonText(JsonText other)
        {
            if (other == null)
                throw new ArgumentNullException(StringDecoder.Decode(1979809700));
            text = other.text;
        }

        public override JsonNodeType NodeType
        {
            get { return JsonNodeType.Text; }
        }

        /// <summary>
        /// Gets or sets the string that contains the whitespace.
        /// </summary>
        public string Value
        {
            get { return text; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException(StringDecoder.Decode(1979809707));

                // Unchanged text raises no events, as in JsonPrimitive.Content.
                if (string.Equals(text, value, StringComparison.Ordinal))
                    return;

                bool notify = this.NotifyChanging(this, JsonNodeChangeEventArgs.Value);
                text = value;
                if (notify)
                    NotifyChanged(this, JsonNodeChangeEventArgs.Value);
            }
        }

        /// <summary>
        /// Gets a Boolean value that indicates whether the current <see cref="JsonText"/> instance contains only whitespace.
        /// </summary>
        public bool IsWhitespace
        {
            get { return JsonConvert.IsWhitespaceString(text); }
        }

        /// <summary>
        /// Gets a Boolean value that indicates whether the current <see cref="JsonText"/> instance contains a NEW LINE character.
        /// </summary>
        public bool HasNewLine
        {
            get { return text.Contains(StringDecoder.Decode(1979809694)); }
        }

        internal override JsonNode DeepClone()
        {
            return new JsonText(this);
        }

        /// <summary>
        /// Whitespace takes part in deep equality, so two objects that differ only in formatting
        /// are not equal.
        /// </summary>
        internal override bool DeepEquals(JsonNode other)
        {
            JsonText x = other as JsonText;
            if (x != null)
                return text.Equals(x.text, StringComparison.Ordinal);
            return false;
        }

        internal override int GetDeepHashCode()
        {
            return text.GetHashCode();
        }

        public override void WriteTo(JsonWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(StringDecoder.Decode(1979809670));
            writer.WriteWhitespace(text);
        }
    }
}
