/*
 * Yields this element's child nodes lazily, running Fill and then Clip on each enumeration.
 */
using Talrono.FX;
using System.Collections.Generic;

internal sealed partial class ChartElement : ResourceNode
{
    internal IEnumerable<ResourceNode> Children
    {
        get
        {
            yield return Fill();
            yield return Clip();
        }
    }
}
