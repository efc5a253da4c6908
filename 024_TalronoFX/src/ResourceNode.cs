using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Base of the nodes of a resource tree; a node with children lists them through
/// <see cref="GetChildren"/>.
/// </summary>
internal abstract class ResourceNode
{
	protected virtual IEnumerable<ResourceNode> GetChildren()
	{
		return Enumerable.Empty<ResourceNode>();
	}
}
