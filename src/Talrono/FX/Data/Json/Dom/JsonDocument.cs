using System;
using System.IO;
using System.Linq;

namespace Talrono.FX.Data.Json.Dom
{
    /// <summary>
    /// Represents a JSON document.
	/// <para>Specification: <see href="http://www.ecma-international.org/publications/standards/Ecma-404.htm">Standard ECMA-404: The JSON Data Interchange Format</see>.</para>
    /// </summary>
    public partial class JsonDocument : JsonContainer
    {
        /// <summary>
        /// Gets the type of the current JSON node.
        /// </summary>
        public override JsonNodeType NodeType => JsonNodeType.Document;
        
        /// <summary>
        /// Loads a <see cref="JsonDocument"/> from a <see cref="TextReader"/> using custom loading options.
        /// </summary>
        /// <param name="textReader">A <see cref="TextReader"/> to read from.</param>
        /// <param name="options">A set of <see cref="JsonLoadOptions"/>.</param>
        /// <returns>A <see cref="JsonDocument"/> that contains the JSON that was read from the specified <see cref="TextReader"/>.</returns>
        /// <example>
        /// The following example shows how to create a document from a <see cref="TextReader"/>. In
        /// this case a <c>StringReader</c> is used, but that could be a JSON parser.
        /// <code>
        /// JsonDocument doc;
        /// using (StringReader sr = new StringReader("{"Object":{"NumberArray":[1,2,3,4]}}"))
        /// {
        ///     doc = JsonDocument.Load(sr);
        /// }
        /// Console.WriteLine(doc.ToString());
        /// </code>
        /// This code produces the following output:
        /// <code>
        /// {"Object":{"NumberArray":[1,2,3,4]}}
        /// </code>
        /// </example>
        public static JsonDocument Load(TextReader textReader, JsonLoadOptions options)
        {
            JsonDocument d;
            var settings = GetReaderSettings(options);
            // The reader is disposed as soon as loading finishes. The returned document holds no
            // reference to the input.
            using (JsonReader jr = JsonReader.Create(textReader, settings))
            {
                d = Load(jr, options);
            }
            return d;
        }

        /// <summary>
        /// Loads a <see cref="JsonDocument"/> from a <see cref="TextReader"/>.
        /// </summary>
        /// <param name="textReader">A <see cref="TextReader"/> to read from.</param>
        /// <returns>A <see cref="JsonDocument"/> that contains the JSON that was read from the specified <see cref="TextReader"/>.</returns>
        /// <example>
        /// The following example shows how to create a document from a <see cref="TextReader"/>. In
        /// this case a <c>StringReader</c> is used, but that could be a JSON parser.
        /// <code>
        /// JsonDocument doc;
        /// using (StringReader sr = new StringReader("{"Object":{"NumberArray":[1,2,3,4]}}"))
        /// {
        ///     doc = JsonDocument.Load(sr);
        /// }
        /// Console.WriteLine(doc.ToString());
        /// </code>
        /// This code produces the following output:
        /// <code>
        /// {"Object":{"NumberArray":[1,2,3,4]}}
        /// </code>
        /// </example>
        public static JsonDocument Load(TextReader textReader)
        {
            return Load(textReader, JsonLoadOptions.None);
        }

        /// <summary>
        /// Loads a <see cref="JsonDocument"/> from a URI using custom loading options.
        /// </summary>
        /// <param name="uri">A URI that references a file that contains JSON to read into the new <see cref="JsonDocument"/>.</param>
        /// <param name="options">A set of <see cref="JsonLoadOptions"/>.</param>
        /// <returns>A <see cref="JsonDocument"/> that contains the JSON that was read from the specified URI.</returns>
        public static JsonDocument Load(string uri, JsonLoadOptions options)
        {
            JsonDocument d;
            var settings = GetReaderSettings(options);
            using (JsonReader jr = JsonReader.Create(uri, settings))
            {
                d = Load(jr, options);
            }
            return d;
        }

        /// <summary>
        /// Loads a <see cref="JsonDocument"/> from a URI.
        /// </summary>
        /// <param name="uri">A URI that references a file that contains JSON to read into the new <see cref="JsonDocument"/>.</param>
        /// <returns>A <see cref="JsonDocument"/> that contains the JSON that was read from the specified URI.</returns>
        public static JsonDocument Load(string uri)
        {
            return Load(uri, JsonLoadOptions.None);
        }

        /// <summary>
        /// Loads a <see cref="JsonDocument"/> from a <see cref="Stream"/> using custom loading options.
        /// </summary>
        /// <param name="stream">A <see cref="Stream"/> to read from.</param>
        /// <param name="options">A set of <see cref="JsonLoadOptions"/>.</param>
        /// <returns>A <see cref="JsonDocument"/> that contains the JSON that was read from the specified <see cref="Stream"/>.</returns>
        public static JsonDocument Load(Stream stream, JsonLoadOptions options)
        {
            JsonDocument d;
            var settings = GetReaderSettings(options);
            using (JsonReader jr = JsonReader.Create(stream, settings))
            {
                d = Load(jr, options);
            }
            return d;
        }

        /// <summary>
        /// Loads a <see cref="JsonDocument"/> from a <see cref="Stream"/>.
        /// </summary>
        /// <param name="stream">A <see cref="Stream"/> to read from.</param>
        /// <returns>A <see cref="JsonDocument"/> that contains the JSON that was read from the specified <see cref="Stream"/>.</returns>
        public static JsonDocument Load(Stream stream)
        {
            return Load(stream, JsonLoadOptions.None);
        }

        /// <summary>
        /// Loads a <see cref="JsonDocument"/> from a <see cref="JsonReader"/>.
        /// </summary>
        /// <param name="reader">A <see cref="JsonReader"/> that will be read for the content of the <see cref="JsonDocument"/>.</param>
        /// <returns>A <see cref="JsonDocument"/> that contains the JSON read from the specified <see cref="JsonReader"/>.</returns>
        public static JsonDocument Load(JsonReader reader)
        {
            return Load(reader, JsonLoadOptions.None);
        }

        /// <summary>
        /// Parses the provided text using custom loading options.
        /// </summary>
        /// <param name="text">A string that contains JSON text.</param>
        /// <param name="options">A set of <see cref="JsonLoadOptions"/>.</param>
        /// <returns>A <see cref="JsonDocument"/> populated from the string that contains JSON.</returns>
        public static JsonDocument Parse(string text, JsonLoadOptions options)
        {
            // The string is read through the same path as the TextReader overload, so parsing
            // options behave the same.
            JsonDocument d;
            using (var sr = new StringReader(text))
            {
                d = Load(sr, options);
            }
            return d;
        }

        /// <summary>
        /// Parses the provided text.
        /// </summary>
        /// <param name="text">A string that contains JSON text.</param>
        /// <returns>A <see cref="JsonDocument"/> populated from the string that contains JSON.</returns>
        public static JsonDocument Parse(string text)
        {
            return Parse(text, JsonLoadOptions.None);
        }

        /// <summary>
        /// Outputs this <see cref="JsonDocument"/> to a file, using the specified <see cref="JsonSaveOptions"/>.
        /// </summary>
        /// <param name="fileName">The name of the file to output the content of this document to.</param>
        /// <param name="options">The <see cref="JsonSaveOptions"/> for the output.</param>
        public void Save(string fileName, JsonSaveOptions options)
        {
            var settings = GetWriterSettings(options);
            using (JsonWriter w = JsonWriter.Create(fileName, settings))
            {
                Save(w);
            }
        }

        /// <summary>
        /// Outputs this <see cref="JsonDocument"/> to a file.
        /// </summary>
        /// <param name="fileName">The name of the file to output the content of this document to.</param>
        public void Save(string fileName)
        {
            // The save options stored on this document are used.
            Save(fileName, SaveOptions);
        }

        /// <summary>
        /// Outputs this <see cref="JsonDocument"/> to a <see cref="Stream"/>, using the specified <see cref="JsonSaveOptions"/>.
        /// </summary>
        /// <param name="stream">The <see cref="Stream"/> to output this <see cref="JsonDocument"/> to.</param>
        /// <param name="options">The <see cref="JsonSaveOptions"/> for the output.</param>
        public void Save(Stream stream, JsonSaveOptions options)
        {
            var settings = GetWriterSettings(options);
            using (JsonWriter w = JsonWriter.Create(stream, settings))
            {
                Save(w);
            }
        }

        /// <summary>
        /// Outputs this <see cref="JsonDocument"/> to a <see cref="Stream"/>.
        /// </summary>
        /// <param name="stream">The <see cref="Stream"/> to output this <see cref="JsonDocument"/> to.</param>
        public void Save(Stream stream)
        {
            Save(stream, SaveOptions);
        }

        /// <summary>
        /// Outputs this <see cref="JsonDocument"/> to a <see cref="TextWriter"/>, using the specified <see cref="JsonSaveOptions"/>.
        /// </summary>
        /// <param name="textWriter">The <see cref="TextWriter"/> to output this <see cref="JsonDocument"/> to.</param>
        /// <param name="options">The <see cref="JsonSaveOptions"/> for the output.</param>
        public void Save(TextWriter textWriter, JsonSaveOptions options)
        {
            var settings = GetWriterSettings(options);
            using (JsonWriter w = JsonWriter.Create(textWriter, settings))
            {
                Save(w);
            }
        }

        /// <summary>
        /// Outputs this <see cref="JsonDocument"/> to a <see cref="TextWriter"/>.
        /// </summary>
        /// <param name="textWriter">The <see cref="TextWriter"/> to output this <see cref="JsonDocument"/> to.</param>
        public void Save(TextWriter textWriter)
        {
            Save(textWriter, SaveOptions);
        }

        /// <summary>
        /// Outputs this <see cref="JsonDocument"/> to a <see cref="JsonWriter"/>.
        /// </summary>
        /// <param name="writer">The <see cref="JsonWriter"/> to output this <see cref="JsonDocument"/> to.</param>
        public void Save(JsonWriter writer)
        {
            WriteTo(writer);
        }

        /// <summary>
        /// Creates a <see cref="JsonDocument"/> from a <see cref="JsonReader"/> using the specified <see cref="JsonLoadOptions"/>.
        /// </summary>
        /// <param name="reader">A <see cref="JsonReader"/> to read from.</param>
        /// <param name="options">A set of <see cref="JsonLoadOptions"/>.</param>
        /// <returns>A <see cref="JsonDocument"/> that contains the JSON that was read from the specified <see cref="JsonReader"/>.</returns>
        public static JsonDocument Load(JsonReader reader, JsonLoadOptions options)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            // A fresh reader is moved to its first token, because ReadChildren requires the Data
            // state. A reader already under way is read from its current token.
            if (reader.ReadState == JsonReadState.Initial)
                reader.Read();

            var d = new JsonDocument();
            // The load options are stored on the document as an annotation. Later edits such as
            // array inserts read them, for example to keep whitespace.
            d.AddAnnotation(options);
            if ((options & JsonLoadOptions.SetLineInfo) != 0)
                d.OnAddedToContainer(reader as IJsonLineInfo);
            d.ReadChildren(reader, options);

            // Any content left after the top-level nodes fails the load, so a text holding two
            // separate values is rejected.
            if (!reader.Eof)
                throw new InvalidOperationException(DomResourceStrings.GetMessage3());

            // A text that has only whitespace or comments and no JSON value is rejected, so
            // RootValue is never null on a loaded document.
            if (d.RootValue == null)
                throw new InvalidOperationException(DomResourceStrings.GetMessage6());

            return d;
        }

        internal override JsonNode DeepClone()
        {
            return new JsonDocument(this);
        }

        /// <summary>
        /// Gets the root JSON value of this JSON document.
        /// </summary>
        public JsonValue RootValue => Nodes().OfType<JsonValue>().FirstOrDefault();

        /// <summary>
        /// Gets the root JSON object of this JSON document.
        /// </summary>
        public JsonObject Root => RootValue as JsonObject;

        /// <summary>
        /// Writes this <see cref="JsonDocument"/> to a <see cref="JsonWriter"/>.
        /// </summary>
        /// <param name="writer">A <see cref="JsonWriter"/> into which this method will write.</param>
        public override void WriteTo(JsonWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            // A document writes its children directly, with no surrounding brackets of its own.
            WriteChildren(writer);
        }
    }
}
