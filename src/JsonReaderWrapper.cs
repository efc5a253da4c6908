/*
 * Base for readers that forward every read and all token state to an inner reader. A subclass only
 * needs to override Read and inspect the token after calling the base. Line and source information
 * pass through when the inner reader provides them, and otherwise fall back to false, 0 and null.
 */
using Talrono.FX.Data.Json;

abstract class JsonReaderWrapper : JsonReader, IJsonLineInfo, ISourceLocated
{
    private readonly JsonReader m_InnerReader;

    protected JsonReaderWrapper(JsonReader innerReader)
    {
        m_InnerReader = innerReader;
    }

    /// <summary>
    /// The wrapper owns the inner reader: disposing the wrapper disposes it too.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
            m_InnerReader.Dispose();
        base.Dispose(disposing);
    }

    public JsonReader GetInnerReader()
    {
        return m_InnerReader;
    }

    public override int Depth
    {
        get { return m_InnerReader.Depth; }
    }

    public override bool Eof
    {
        get { return m_InnerReader.Eof; }
    }

    public override JsonReadState ReadState
    {
        get { return m_InnerReader.ReadState; }
    }

    public override JsonTokenType TokenType
    {
        get { return m_InnerReader.TokenType; }
    }

    public override string Value
    {
        get { return m_InnerReader.Value; }
    }

    public bool HasLineInfo
    {
        get
        {
            // The interfaces are probed on each access, so the wrapper also works over inner
            // readers that carry no position data.
            var lineInfo = m_InnerReader as IJsonLineInfo;
            if (lineInfo != null)
                return lineInfo.HasLineInfo;
            return false;
        }
    }

    public int LineNumber
    {
        get
        {
            var lineInfo = m_InnerReader as IJsonLineInfo;
            if (lineInfo != null)
                return lineInfo.LineNumber;
            return 0;
        }
    }

    public int LinePosition
    {
        get
        {
            var lineInfo = m_InnerReader as IJsonLineInfo;
            if (lineInfo != null)
                return lineInfo.LinePosition;
            return 0;
        }
    }

    public string SourceUri
    {
        get
        {
            var sourceLocated = m_InnerReader as ISourceLocated;
            if (sourceLocated != null)
                return sourceLocated.SourceUri;
            return null;
        }
    }

    public override bool Read()
    {
        return m_InnerReader.Read();
    }
}
