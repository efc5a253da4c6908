/*
 * Plain holder for a document's title, subtitle and summary, each read and written through
 * same-named getter and setter method pairs, plus a list of child items.
 */
using System.Collections.Generic;
using System.Diagnostics;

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
        return this.title;
    }

    public void Title(string value)
    {
        title = value;
    }

    public string Subtitle()
    {
        return this.subtitle;
    }

    public void Subtitle(string value)
    {
        subtitle = value;
    }

    public string Summary()
    {
        return this.summary;
    }

    public void Summary(string value)
    {
        summary = value;
    }

    /// <summary>
    /// Returns the live list itself, so items a caller adds or removes change this object.
    /// </summary>
    public IList<ChildItem> GetEntries()
    {
        return this.entries;
    }
}
