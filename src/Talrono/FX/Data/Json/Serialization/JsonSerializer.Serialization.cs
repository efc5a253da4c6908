namespace Talrono.FX.Data.Json.Serialization
{
    partial class JsonSerializer
    {
        /// <summary>
        /// Serializes the object to a string of JSON-formatted text.
        /// </summary>
        /// <param name="value">The object to serialize.</param>
        /// <returns>The JSON-formatted text.</returns>
        public string Serialize(object value)
        {
            // The same limits as for deserialization, with zero meaning no limit.
            var ss = new System.Web.Script.Serialization.JavaScriptSerializer()
            {
                MaxJsonLength = MaxCharactersInDocument == 0 ? int.MaxValue : MaxCharactersInDocument,
                RecursionLimit = MaxDepth == 0 ? int.MaxValue : MaxDepth,
            };
            return ss.Serialize(value);
        }
    }
}
