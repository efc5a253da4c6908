/// <summary>
/// What <see cref="NodeBase.CreateNode"/> makes: the category node of a tree.
/// </summary>
internal abstract class NodeCategory
{
}
