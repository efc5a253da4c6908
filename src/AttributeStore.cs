/// <summary>
/// The base of the markup's nodes and references (MemberReference, ElementNode, LayoutNode,
/// TreeNode6, DependencyNode2); no file in the build calls a member of it, so it has none.
/// </summary>
internal abstract class AttributeStore
{
}
