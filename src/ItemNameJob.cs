using System;
using System.IO;

/// <summary>
/// The <c>itemname</c> job: ItemNameDialog names the item CURRENT of the collection COLLECTION
/// (which also holds the items OTHER…), or a new item when CURRENT is not given, and writes the
/// collection's items afterwards, one a line.
/// </summary>
static class ItemNameJob
{
    internal static int Run(TextWriter output, string[] arguments)
    {
        if (arguments.Length == 0)
            throw new ArgumentException("itemname: give the collection's name, then the item to name and the other items.");
        var collection = new ItemCollection4(arguments[0]);
        for (int i = 1; i < arguments.Length; i++)
            collection.Add(new EditableItem(arguments[i]));
        EditableItem current = arguments.Length > 1 ? collection.Items[0] : null;
        collection.Current = current;
        using (var dialog = new ItemNameDialog())
            dialog.EditItem(collection, current);
        foreach (EditableItem item in collection.Items)
            output.WriteLine(item.GetText());
        return 0;
    }
}
