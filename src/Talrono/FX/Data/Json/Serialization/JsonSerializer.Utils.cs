/*
 * Builds the reader settings that the Stream and TextReader Deserialize overloads pass to
 * JsonReader.Create, carrying over this serializer's comment, length and depth options.
 */
namespace Talrono.FX.Data.Json.Serialization
{
    partial class JsonSerializer
    {
        JsonReaderSettings CreateReaderSettings()
        {
            // Zero limits pass through unchanged; comments and whitespace are always set to be
            // ignored, whatever AllowComments says.
            return new JsonReaderSettings()
            {
                AllowComments = AllowComments,
                MaxCharactersInDocument = MaxCharactersInDocument,
                MaxDepth = MaxDepth,

                IgnoreComments = true,
                IgnoreWhitespace = true,
            };
        }
    }
}
