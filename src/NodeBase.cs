/// <summary>
/// Abstract base whose subclasses each produce a NodeCategory.
/// </summary>
internal abstract class NodeBase
{
	public abstract NodeCategory CreateNode();
}
