/*
 * Leaf node holding x, y and z as floats with no checks; it reports no children.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class Vector3Data : ResourceNode
{
    private float x;
    private float y;
    private float z;

    public float X() => x;
    public void SetX(float a) => x = a;

    public float Y() => y;
    public void SetY(float a) => y = a;

    public float Z() => z;
    public void SetZ(float a) => z = a;

    protected override IEnumerable<ResourceNode> GetChildren()
    {
        return Enumerable.Empty<ResourceNode>();
    }
}
