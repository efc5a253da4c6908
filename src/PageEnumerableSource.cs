/*
 * Yields the parent node as the only parent item, or nothing when parent is null.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

[Export(typeof(IStreamRecord))]
internal sealed partial class PageEnumerableSource : IStreamRecord
{
    IEnumerable<SymbolNode3> EnumerateParentItems()
    {
        if (parent != null)
            yield return parent;
    }
}
