/*
 * Enforces that the input holds exactly one top-level JSON value. Each token read is checked, and
 * once a closing bracket or a primitive arrives while Depth is 0, the value counts as complete.
 * After that only whitespace and comments may follow, and reaching the end before completion
 * throws.
 */
using Talrono.FX.Data.Json;

sealed class CompletionCheckingReader : JsonDepthReader
{
    private bool m_Completed;

    public CompletionCheckingReader(JsonReader reader, JsonReaderSettings settings) :
        base(reader, settings)
    {
    }

    private void CheckToken()
    {
        JsonTokenType tokenType;
        // For example, with input "1 2" the first primitive at depth 0 completes the value, so the
        // second primitive throws here.
        if (m_Completed)
        {
            tokenType = TokenType;
            if (tokenType != JsonTokenType.InlineComment &&
                tokenType != JsonTokenType.Whitespace &&
                tokenType != JsonTokenType.LineComment)
            {
                throw JsonException.CreateFromSource(this, StringDecoder.LookupString(-1017169286));
            }
        }
        else
        {
            tokenType = TokenType;
            if (tokenType == JsonTokenType.EndObject || tokenType == JsonTokenType.EndArray || tokenType == JsonTokenType.Primitive)
            {
                if (Depth == 0)
                    m_Completed = true;
            }
        }
    }

    private void CheckCompleted()
    {
        if (!m_Completed)
            throw new JsonException(StringDecoder.LookupString(-1017169366));
    }

    public override bool Read()
    {
        if (!base.Read())
        {
            CheckCompleted();
            return false;
        }
        CheckToken();
        return true;
    }
}
