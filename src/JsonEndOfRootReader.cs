/*
 * In interactive read state, makes Read return false once after each complete top-level value:
 * TrackRootEnd flags a closing token or primitive at depth zero, and the next Read clears that
 * flag and stops without reading.
 */
using Talrono.FX.Data.Json;

/// <summary>
/// Reader that stops after a complete root value has been read in interactive mode.
/// </summary>
internal sealed class JsonEndOfRootReader : JsonDepthReader
{
    public JsonEndOfRootReader(JsonReader reader, JsonReaderSettings settings) :
        base(reader, settings)
    {
    }

    private bool m_RootEnded;

    private void TrackRootEnd()
    {
        var tokenType = TokenType;
        if (tokenType == JsonTokenType.EndObject || tokenType == JsonTokenType.EndArray || tokenType == JsonTokenType.Primitive)
        {
            if (Depth == 0)
                m_RootEnded = true;
        }
    }

    private bool ConsumeRootEnd()
    {
        if (ReadState == JsonReadState.Interactive && m_RootEnded)
        {
            // Cleared so that the following Read goes on into the next root value.
            m_RootEnded = false;
            return true;
        }
        return false;
    }

    public override bool Read()
    {
        if (ConsumeRootEnd())
            return false;

        if (!base.Read())
            return false;

        TrackRootEnd();
        return true;
    }
}
