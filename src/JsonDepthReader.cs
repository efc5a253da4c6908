/*
 * Wraps another JSON reader and, after each successful read, throws a JsonException when an
 * opening object or array token has a Depth above the settings' maximum; a maximum of zero turns
 * the check off.
 */
using Talrono.FX.Data.Json;

/// <summary>
/// Reader wrapper that enforces the maximum nesting depth of JSON objects and arrays.
/// </summary>
internal abstract class JsonDepthReader : JsonReaderWrapper
{
    private int m_MaxDepth;

    protected JsonDepthReader(JsonReader reader, JsonReaderSettings settings) :
        base(reader)
    {
        m_MaxDepth = settings.MaxDepth;
    }

    public override bool Read()
    {
        // Passes end of input through unchanged, with no depth check.
        if (!base.Read())
            return false;

        if (m_MaxDepth != 0)
        {
            var tokenType = TokenType;
            if (tokenType == JsonTokenType.BeginObject || tokenType == JsonTokenType.BeginArray)
            {
                if (Depth > m_MaxDepth)
                    throw JsonException.CreateFromSource(this, StringDecoder.LookupString(-1017169008));
            }
        }

        return true;
    }
}
