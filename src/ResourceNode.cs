using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Base of the nodes of a resource tree; a node with children lists them through
/// <see cref="GetChildren"/>.
/// </summary>
internal abstract class ResourceNode
{
	protected ResourceNode()
	{
	}

	/// <summary>
	/// A node made with its kind (BinaryPayload); nothing reads the kind back, so it is not kept.
	/// </summary>
	protected ResourceNode(ResourceNodeKind kind)
	{
	}

	protected virtual IEnumerable<ResourceNode> GetChildren()
	{
		return Enumerable.Empty<ResourceNode>();
	}
}
