using System;

namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// Represents a JSON value node.
    /// </summary>
    public abstract class JsonValue : JsonContainer
    {
        /// <summary>
        /// Replaces this node's content in place when both this node and the new content are
        /// primitives, so the node keeps its position and identity in the tree. Any other pairing
        /// replaces the whole node.
        /// </summary>
        internal void AssignFrom(object content)
        {
            var primitive = this as JsonPrimitive;
            if (primitive != null)
            {
                var newPrimitiveContent = content as JsonPrimitive;
                if (newPrimitiveContent != null)
                {
                    primitive.Content = newPrimitiveContent.Content;
                    return;
                }
            }

            // Reached when this node is not a primitive or the new content is not a JsonPrimitive,
            // including null content.
            ReplaceWith(content);
        }

        #region Strong Typed Operators

        /// <summary>
        /// Returns null for any non-primitive node, such as an object or array, and for a null
        /// value.
        /// </summary>
        private static JsonPrimitive GetBackingPrimitive(JsonValue value)
        {
            return value as JsonPrimitive;
        }

        /// <summary>
        /// Throws ArgumentException for a null value as well as for a non-primitive node.
        /// </summary>
        private static JsonPrimitive ToPrimitive(JsonValue value)
        {
            JsonPrimitive primitive = GetBackingPrimitive(value);
            if (primitive == null)
                throw new ArgumentException("Expected a JSON primitive.", nameof(value));

            return primitive;
        }

        /// <summary>
        /// Null-tolerant counterpart of ToNonNullableContent, used by the nullable conversions so
        /// that a missing or non-primitive node can map to null.
        /// </summary>
        private static String ToContent(JsonValue value)
        {
            JsonPrimitive primitive = GetBackingPrimitive(value);
            return primitive != null ? primitive.Content : null;
        }

        private static String ToNonNullableContent(JsonValue value)
        {
            return ToPrimitive(value).Content;
        }

        #region String

        /// <summary>
        /// Casts the value of a primitive JSON node to its string representation.
        /// </summary>
        /// <param name="value">A JSON node to cast.</param>
        public static implicit operator String(JsonValue value)
        {
            // Uses the primitive's ToString rather than its raw Content, so the text may differ
            // from Content. A null or non-primitive node yields null.
            JsonPrimitive primitive = GetBackingPrimitive(value);
            return primitive != null ? primitive.ToString() : null;
        }

        /// <summary>
        /// Casts a string to a primitive JSON node.
        /// </summary>
        /// <param name="value">A string value to cast.</param>
        public static implicit operator JsonValue(String value)
        {
            return new JsonPrimitive(value);
        }

        #endregion

        #region Int32

        /// <summary>
        /// Casts the value of primitive JSON node to a 32-bit signed integer.
        /// </summary>
        /// <param name="value">A JSON node to cast.</param>
        public static implicit operator Int32(JsonValue value)
        {
            // Throws for a null or non-primitive node, since a non-nullable Int32 has no value to
            // fall back on.
            return JsonConvert.ToInt32(ToNonNullableContent(value));
        }

        /// <summary>
        /// Casts a 32-bit signed integer to a primitive JSON node.
        /// </summary>
        /// <param name="value">A 32-bit signed integer value to cast.</param>
        public static implicit operator JsonValue(Int32 value)
        {
            return new JsonPrimitive(value);
        }

        /// <summary>
        /// Casts the value of primitive JSON node to a nullable 32-bit signed integer.
        /// </summary>
        /// <param name="value">A JSON node to cast.</param>
        public static implicit operator Int32?(JsonValue value)
        {
            // A null or non-primitive node passes null content, which the nullable conversion
            // receives in place of a number.
            return JsonConvert.ToNullableInt32(ToContent(value));
        }

        /// <summary>
        /// Casts the value of primitive JSON node to a 32-bit unsigned integer.
        /// </summary>
        /// <param name="value">A JSON node to cast.</param>
        [CLSCompliant(false)]
        public static implicit operator UInt32(JsonValue value)
        {
            return JsonConvert.ToUInt32(ToNonNullableContent(value));
        }

        /// <summary>
        /// Casts the value of primitive JSON node to a nullable 32-bit unsigned integer.
        /// </summary>
        /// <param name="value">A JSON node to cast.</param>
        [CLSCompliant(false)]
        public static implicit operator UInt32?(JsonValue value)
        {
            return JsonConvert.ToNullableUInt32(ToContent(value));
        }

        #endregion

        #region Double

        /// <summary>
        /// Casts a double-precision floating point number to a primitive JSON node.
        /// </summary>
        /// <param name="value">A double-precision floating point number to cast.</param>
        public static implicit operator JsonValue(Double value)
        {
            // The object cast sends the double to the object-taking JsonPrimitive constructor, not
            // a double-specific overload.
            return new JsonPrimitive((object)value);
        }

        /// <summary>
        /// Casts the value of primitive JSON node to a <see cref="System.Double"/>.
        /// </summary>
        /// <param name="value">A JSON node to cast.</param>
        public static implicit operator Double(JsonValue value)
        {
            return JsonConvert.ToDouble(ToNonNullableContent(value));
        }

        /// <summary>
        /// Casts the value of primitive JSON node to a nullable <see cref="System.Double"/>.
        /// </summary>
        /// <param name="value">A JSON node to cast.</param>
        public static implicit operator Double?(JsonValue value)
        {
            return JsonConvert.ToNullableDouble(ToContent(value));
        }

        #endregion

        #endregion

        /// <summary>
        /// Substitutes a primitive with null content for a null reference, so callers always get a
        /// node they can place in the tree.
        /// </summary>
        internal static JsonValue ValueOrNullNode(JsonValue value)
        {
            return value != null ? value : new JsonPrimitive((object)null);
        }
    }
}
