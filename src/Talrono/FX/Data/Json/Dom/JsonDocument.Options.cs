namespace Talrono.FX.Data.Json.Dom
{
    public partial class JsonDocument
    {
        /// <summary>
        /// Initializes a new empty instance of the <see cref="JsonDocument"/> class.
        /// </summary>
        public JsonDocument()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonDocument"/> class with a copy of the
        /// nodes of another document.
        /// </summary>
        /// <param name="other">The document to copy.</param>
        public JsonDocument(JsonDocument other)
            : base(other)
        {
        }

        /// <summary>
        /// Gets or sets the options that the <c>Save</c> methods without options use.
        /// </summary>
        public JsonSaveOptions SaveOptions
        {
            get;
            set;
        }

        /// <summary>
        /// Whitespace becomes text nodes only where the options preserve it; comments are always
        /// read into comment nodes.
        /// </summary>
        static JsonReaderSettings GetReaderSettings(JsonLoadOptions options)
        {
            return new JsonReaderSettings
            {
                IgnoreWhitespace = (options & JsonLoadOptions.PreserveWhitespace) == 0,
                AllowComments = true,
            };
        }

        static JsonWriterSettings GetWriterSettings(JsonSaveOptions options)
        {
            return new JsonWriterSettings
            {
                Indent = (options & JsonSaveOptions.DisableFormatting) == 0,
            };
        }
    }
}
