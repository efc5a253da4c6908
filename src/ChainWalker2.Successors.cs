/*
 * Lazily yields each node reached through Next after the given one, excluding it; a null node
 * throws only when enumeration starts.
 */
using System;
using System.Collections.Generic;

internal static partial class ChainWalker2
{
    public static IEnumerable<ChainNode> EnumerateSuccessors(this ChainNode node)
    {
        if (node == null)
            throw new ArgumentNullException(StringTable2.GetString(1680909104));

        ChainNode current = node.Next;

        while (current != null)
        {
            yield return current;
            current = current.Next;
        }
    }
}
