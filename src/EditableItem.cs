#nullable enable

/// <summary>
/// A named item of an ItemCollection4, as ItemNameDialog names, renames or removes it.
/// </summary>
internal sealed class EditableItem
{
    readonly string m_Text;

    public EditableItem(string text)
    {
        m_Text = text;
    }

    /// <summary>
    /// The item's name.
    /// </summary>
    public string GetText() => m_Text;

    public override string ToString() => m_Text;
}
