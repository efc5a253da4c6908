/*
 * Pairs a name with an EntryList of ColorSetRecord. Its children come from a GroupNodeEnumerator
 * bound to this node, and the list's setter is an overload also named Items.
 */
using System.Collections.Generic;

internal sealed partial class DataSource : ResourceNode
{
    private EntryList<ColorSetRecord> items;
    private string name;

    public EntryList<ColorSetRecord> Items() => items;
    public void Items(EntryList<ColorSetRecord> a) => items = a;

    public string Name() => name;
    public void SetName(string a) => name = a;

    protected override IEnumerable<ResourceNode> GetChildren()
    {
        return new GroupNodeEnumerator(-2)
        {
            afrp = this,
        };
    }
}
