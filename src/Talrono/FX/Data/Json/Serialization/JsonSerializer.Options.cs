namespace Talrono.FX.Data.Json.Serialization
{
    public sealed partial class JsonSerializer
    {
        /// <summary>
        /// Comments are allowed unless a caller turns them off.
        /// </summary>
        bool _allowComments = true;

        /// <summary>
        /// Gets a value indicating whether comments are permitted in a JSON document.
        /// Comments are skipped from deserialization unless they are syntactically wrong.
        /// </summary>
        public bool AllowComments
        {
            get => _allowComments;
            set => _allowComments = value;
        }

        /// <summary>
        /// Zero, the default, means no length limit. The same value governs both the reader and
        /// JavaScriptSerializer.MaxJsonLength.
        /// </summary>
        int _maxCharactersInDocument;

        /// <summary>
        /// Specifies the maximum number of characters that are permitted when
        /// reading a JSON document. A value of zero indicates no limit on the
        /// maximum number of characters.
        /// </summary>
        public int MaxCharactersInDocument
        {
            get => _maxCharactersInDocument;
            set => _maxCharactersInDocument = value;
        }

        /// <summary>
        /// Zero, the default, means no depth limit. The same value governs both the reader and
        /// JavaScriptSerializer.RecursionLimit.
        /// </summary>
        int _maxDepth;

        /// <summary>
        /// Specifies the maximum depth that is permitted when reading a JSON document.
        /// A value of zero indicates no limit on the maximum depth.
        /// </summary>
        public int MaxDepth
        {
            get => _maxDepth;
            set => _maxDepth = value;
        }
    }
}
