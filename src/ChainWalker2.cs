/*
 * Yields the node itself first, followed by whatever EnumerateChildren returns for it.
 */
using System.Collections.Generic;
using System.Linq;

#nullable enable

static partial class ChainWalker2
{
    public static IEnumerable<ChainNode> EnumerateWithSelf(this ChainNode node)
    {
        return EnumerateChildren(node).Prepend(node);
    }
}
