using System.Linq;
using Talrono.FX.Data.Json.Dom;
using Talrono.FX.Linq;

/// <summary>
/// The object counterpart of <see cref="ArrayFormatter"/>: reads the whitespace that the
/// properties near an object already have, so that a new property is laid out like them.
/// </summary>
sealed class WhitespaceFormatter : JsonFormatHelper
{
    JsonObject m_Object;
    JsonText m_BeforeValueSeparator;
    JsonText m_BeforeName;
    JsonText m_AfterName;
    JsonText m_AfterNameSeparator;

    /// <summary>
    /// Sets the object to format.
    /// </summary>
    public void SetObject(JsonObject value)
    {
        m_Object = value;
    }

    /// <summary>
    /// Finds, nearest first, the whitespace before a value separator, before a name, after a
    /// name and after a name separator.
    /// </summary>
    public void FormatObject()
    {
        var nodes = EnumerateDepthNodes(m_Object).Memoize();

        foreach (var n in nodes)
        {
            if (m_BeforeValueSeparator == null && n.Node is JsonValue)
                m_BeforeValueSeparator = ExtractNestedIndent<JsonValueSeparator>(n);
            if (m_BeforeName == null && n.Node is JsonValueSeparator)
                m_BeforeName = ExtractNestedIndent<JsonName>(n);
            if (m_AfterName == null && n.Node is JsonName)
                m_AfterName = ExtractNestedIndent<JsonNameSeparator>(n);
            if (m_AfterNameSeparator == null && n.Node is JsonNameSeparator)
                m_AfterNameSeparator = ExtractNestedIndent<JsonValue>(n);
        }

        // Without a second property to copy, the whitespace that opens an object gives the
        // indentation of a name: this object's own first, then the others'.
        if (m_BeforeName == null)
            m_BeforeName = CollectLeadingWhitespace(new DepthNode(m_Object, 1));
        if (m_BeforeName == null)
        {
            foreach (var n in nodes.Where(n => n.Node is JsonObject))
            {
                m_BeforeName = CollectLeadingWhitespace(n);
                if (m_BeforeName != null)
                    break;
            }
        }

        SetNewLine(DetectNewline(nodes));

        if (m_BeforeName == null)
            m_BeforeName = CreateIndentation(m_Object);
    }

    /// <summary>
    /// Gets the whitespace before a value separator, or null.
    /// </summary>
    public JsonText GetBeforeValueSeparator()
    {
        return m_BeforeValueSeparator;
    }

    /// <summary>
    /// Gets the whitespace before a name, or null.
    /// </summary>
    public JsonText GetBeforeName()
    {
        return m_BeforeName;
    }

    /// <summary>
    /// Gets the whitespace between a name and its separator, or null.
    /// </summary>
    public JsonText GetAfterName()
    {
        return m_AfterName;
    }

    /// <summary>
    /// Gets the whitespace between a name separator and the value, or null.
    /// </summary>
    public JsonText GetAfterNameSeparator()
    {
        return m_AfterNameSeparator;
    }
}
