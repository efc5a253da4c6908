/*
 * Leaf node of kind Binary that wraps a byte array; the same array reference is stored and
 * returned, and the node has no children.
 */
using System.Collections.Generic;
using System.Linq;

internal sealed class BinaryPayload : ResourceNode
{
    private readonly byte[] bytes;

    public BinaryPayload(byte[] a)
        : base(ResourceNodeKind.Binary)
    {
        bytes = a;
    }

    public byte[] Bytes() => bytes;

    protected override IEnumerable<ResourceNode> GetChildren()
    {
        return Enumerable.Empty<ResourceNode>();
    }
}
