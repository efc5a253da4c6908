/*
 * Yields this element's child nodes lazily, running Left and then Right on each enumeration.
 */
using Talrono.FX;
using System.Collections.Generic;

internal sealed partial class LinkedElement : ResourceNode
{
    internal IEnumerable<ResourceNode> Children
    {
        get
        {
            yield return Left();
            yield return Right();
        }
    }
}
