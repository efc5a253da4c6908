/*
 * Stores an array of EntryItem values together with count, version and offset numbers that are set
 * from outside, and presents the array's items as its child nodes.
 */
using System.Collections.Generic;

internal sealed class EntryList<T> : ResourceNode
{
    private EntryItem<T>[] items;
    private int count;
    private int version;
    private int offset;

    public EntryItem<T>[] Items() => items;
    public void SetItems(EntryItem<T>[] a) => items = a;

    public int Count() => count;
    public void SetCount(int a) => count = a;

    public int Version() => version;
    public void SetVersion(int a) => version = a;

    public int Offset() => offset;
    public void SetOffset(int a) => offset = a;

    protected override IEnumerable<ResourceNode> GetChildren()
    {
        // Because this is an iterator, the null check runs only when enumeration starts; a null
        // array yields nothing.
        if (Items() != null)
        {
            foreach (EntryItem<T> item in Items())
            {
                yield return item;
            }
        }
    }
}
