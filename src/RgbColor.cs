/*
 * Leaf node holding red, green and blue as floats with no range checks; it reports no children.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class RgbColor : ResourceNode
{
    private float red;
    private float green;
    private float blue;

    public float Red() => red;
    public void SetRed(float a) => red = a;

    public float Green() => green;
    public void SetGreen(float a) => green = a;

    public float Blue() => blue;
    public void SetBlue(float a) => blue = a;

    protected override IEnumerable<ResourceNode> GetChildren()
    {
        return Enumerable.Empty<ResourceNode>();
    }
}
