using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Plain holder for a document's title, subtitle, summary and entries. No field is checked, and
/// each may be null.
/// </summary>
internal sealed class DocumentInfo
{
    private string title;
    private string subtitle;
    private string summary;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<ChildItem> entries = new List<ChildItem>();

    public DocumentInfo()
    {
    }

    public string Title()
    {
        string result = this.title;
        return result;
    }

    public void Title(string value)
    {
        title = value;
    }

    public string Subtitle()
    {
        string result = this.subtitle;
        return result;
    }

    public void Subtitle(string value)
    {
        subtitle = value;
    }

    public string Summary()
    {
        string result = this.summary;
        return result;
    }

    public void Summary(string value)
    {
        summary = value;
    }

    /// <summary>
    /// Returns the live list, so callers that add or remove entries change this document directly.
    /// </summary>
    public IList<ChildItem> GetEntries()
    {
        List<ChildItem> result = this.entries;
        return result;
    }
}
