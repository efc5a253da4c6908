/// <summary>
/// Passes the wrapped KeyNameItem's Title and Description through, reading them from the item on
/// each access.
/// </summary>
sealed class ForwardingWrapper2 : ItemBase, IVersionMarker
{
    KeyNameItem m_Item;

    public ForwardingWrapper2(KeyNameItem item)
    {
        m_Item = item;
    }

    public string Title => m_Item.Title;

    public string Description => m_Item.Description;
}
