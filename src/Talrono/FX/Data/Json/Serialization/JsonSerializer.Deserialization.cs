using System;
using System.IO;

namespace Talrono.FX.Data.Json.Serialization
{
    partial class JsonSerializer
    {
        /// <summary>
        /// Deserializes the object from a stream of JSON-formatted data.
        /// </summary>
        /// <param name="input">
        /// The <see cref="Stream"/> that contains the data to deserialize.
        /// </param>
        /// <param name="targetType">
        /// The <see cref="Type"/> of object to deserialize.
        /// </param>
        /// <returns>The deserialized object.</returns>
        public object Deserialize(Stream input, Type targetType)
        {
            // The reader is disposed when deserialization ends, whether it returns or throws.
            using (var r = JsonReader.Create(input, CreateReaderSettings()))
                return Deserialize(r, targetType);
        }

        /// <summary>
        /// Deserializes the object from a stream of JSON-formatted data.
        /// </summary>
        /// <typeparam name="T">
        /// The <see cref="Type"/> of object to deserialize.
        /// </typeparam>
        /// <param name="input">
        /// The <see cref="Stream"/> that contains the data to deserialize.
        /// </param>
        /// <returns>The deserialized object.</returns>
        public T Deserialize<T>(Stream input) => (T)Deserialize(input, typeof(T));

        /// <summary>
        /// Deserializes the object from a sequence of JSON-formatted characters.
        /// </summary>
        /// <param name="input">
        /// The <see cref="TextReader"/> that contains the data to deserialize.
        /// </param>
        /// <param name="targetType">
        /// The <see cref="Type"/> of object to deserialize.
        /// </param>
        /// <returns>The deserialized object.</returns>
        public object Deserialize(TextReader input, Type targetType)
        {
            // The reader is disposed when deserialization ends, whether it returns or throws.
            using (var r = JsonReader.Create(input, CreateReaderSettings()))
                return Deserialize(r, targetType);
        }

        /// <summary>
        /// Deserializes the object from a sequence of JSON-formatted characters.
        /// </summary>
        /// <typeparam name="T">
        /// The <see cref="Type"/> of object to deserialize.
        /// </typeparam>
        /// <param name="input">
        /// The <see cref="TextReader"/> that contains the data to deserialize.
        /// </param>
        /// <returns>The deserialized object.</returns>
        public T Deserialize<T>(TextReader input) => (T)Deserialize(input, typeof(T));

        /// <summary>
        /// Deserializes the object from a string of JSON-formatted text.
        /// </summary>
        /// <param name="input">JSON-formatted string to deserialize.</param>
        /// <param name="targetType">
        /// The <see cref="Type"/> of object to deserialize.
        /// </param>
        /// <returns>The deserialized object.</returns>
        public object Deserialize(string input, Type targetType) => Deserialize(new StringReader(input), targetType);

        /// <summary>
        /// Deserializes the object from a string of JSON-formatted text.
        /// </summary>
        /// <typeparam name="T">
        /// The <see cref="Type"/> of object to deserialize.
        /// </typeparam>
        /// <param name="input">JSON-formatted string to deserialize.</param>
        /// <returns>The deserialized object.</returns>
        public T Deserialize<T>(string input) => (T)Deserialize(input, typeof(T));

        /// <summary>
        /// Deserializes the object from a JSON reader.
        /// </summary>
        /// <param name="input">The JSON reader.</param>
        /// <param name="targetType">
        /// The <see cref="Type"/> of object to deserialize.
        /// </param>
        /// <returns>The deserialized object.</returns>
        public object Deserialize(JsonReader input, Type targetType)
        {
            // The reader's tokens are written back out as plain JSON text, because
            // JavaScriptSerializer accepts only a string. The whole document is therefore held in
            // memory once as text.
            var tw = new StringWriter();
            // The writer is disposed before its text is read, so everything it buffered has
            // reached tw by the time of the call below.
            using (var cw = JsonWriter.Create(tw))
                input.CopyTo(cw);
            // A setting of zero means no limit, so it maps to int.MaxValue. JavaScriptSerializer
            // cannot be given zero to mean unlimited. For example, MaxDepth 0 becomes
            // RecursionLimit 2147483647, while MaxDepth 32 stays 32.
            var ss = new System.Web.Script.Serialization.JavaScriptSerializer()
            {
                MaxJsonLength = MaxCharactersInDocument == 0 ? int.MaxValue : MaxCharactersInDocument,
                RecursionLimit = MaxDepth == 0 ? int.MaxValue : MaxDepth,
            };
            // JavaScriptSerializer enforces its own MaxJsonLength and RecursionLimit on this
            // rewritten text, so a document that passed the reader can still be rejected here.
            return ss.Deserialize(tw.ToString(), targetType);
        }

        /// <summary>
        /// Deserializes the object from a JSON reader.
        /// </summary>
        /// <typeparam name="T">
        /// The <see cref="Type"/> of object to deserialize.
        /// </typeparam>
        /// <param name="input">The JSON reader.</param>
        /// <returns>The deserialized object.</returns>
        public T Deserialize<T>(JsonReader input) => (T)Deserialize(input, typeof(T));
    }
}
