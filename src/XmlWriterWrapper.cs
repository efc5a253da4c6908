/// <summary>
/// Passes every overridden XmlWriter member straight to an inner writer, so a subclass can override
/// only the calls it needs to change. The target can be swapped with SetInner between calls;
/// members not overridden here keep XmlWriter's own behavior.
/// </summary>
internal class XmlWriterWrapper : System.Xml.XmlWriter
{
    /// <summary>
    /// Not checked for null; a null writer fails at the first forwarded call.
    /// </summary>
    private System.Xml.XmlWriter inner;
    public XmlWriterWrapper(System.Xml.XmlWriter writer)
    {
        inner = writer;
    }
    public System.Xml.XmlWriter GetInner()
    {
        return inner;
    }
    /// <summary>
    /// Later calls go to the new writer; the previous one is neither flushed nor closed here.
    /// </summary>
    public void SetInner(System.Xml.XmlWriter writer)
    {
        inner = writer;
    }
    /// <summary>
    /// Closes the inner writer itself, not just this wrapper.
    /// </summary>
    public override void Close()
    {
        inner.Close();
    }
    public override void Flush()
    {
        inner.Flush();
    }
    public override string LookupPrefix(string ns)
    {
        return inner.LookupPrefix(ns);
    }
    public override void WriteBase64(byte[] buffer, int index, int count)
    {
        inner.WriteBase64(buffer, index, count);
    }
    public override void WriteCData(string text)
    {
        inner.WriteCData(text);
    }
    public override void WriteCharEntity(char ch)
    {
        inner.WriteCharEntity(ch);
    }
    public override void WriteChars(char[] buffer, int index, int count)
    {
        inner.WriteChars(buffer, index, count);
    }
    public override void WriteComment(string text)
    {
        inner.WriteComment(text);
    }
    public override void WriteDocType(string name, string pubid, string sysid, string subset)
    {
        inner.WriteDocType(name, pubid, sysid, subset);
    }
    public override void WriteEndAttribute()
    {
        inner.WriteEndAttribute();
    }
    public override void WriteEndDocument()
    {
        inner.WriteEndDocument();
    }
    public override void WriteEndElement()
    {
        inner.WriteEndElement();
    }
    public override void WriteEntityRef(string name)
    {
        inner.WriteEntityRef(name);
    }
    public override void WriteFullEndElement()
    {
        inner.WriteFullEndElement();
    }
    public override void WriteProcessingInstruction(string name, string text)
    {
        inner.WriteProcessingInstruction(name, text);
    }
    public override void WriteRaw(string data)
    {
        inner.WriteRaw(data);
    }
    public override void WriteRaw(char[] buffer, int index, int count)
    {
        inner.WriteRaw(buffer, index, count);
    }
    public override void WriteStartAttribute(string prefix, string localName, string ns)
    {
        inner.WriteStartAttribute(prefix, localName, ns);
    }
    public override void WriteStartDocument(bool standalone)
    {
        inner.WriteStartDocument(standalone);
    }
    public override void WriteStartDocument()
    {
        inner.WriteStartDocument();
    }
    public override void WriteStartElement(string prefix, string localName, string ns)
    {
        inner.WriteStartElement(prefix, localName, ns);
    }
    /// <summary>
    /// Reports the inner writer's state, so after SetInner it describes the new writer.
    /// </summary>
    public override System.Xml.WriteState WriteState
    {
        get
        {
            return inner.WriteState;
        }
    }
    public override void WriteString(string text)
    {
        inner.WriteString(text);
    }
    /// <summary>
    /// Arguments keep XmlWriter's low-then-high order when passed on.
    /// </summary>
    public override void WriteSurrogateCharEntity(char lowChar, char highChar)
    {
        inner.WriteSurrogateCharEntity(lowChar, highChar);
    }
    public override void WriteWhitespace(string ws)
    {
        inner.WriteWhitespace(ws);
    }
}
