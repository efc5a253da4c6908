/// <summary>
/// The context a <see cref="TreeNode6"/> is asked whether it accepts (and that ia.cs's rules apply
/// to); no file in the build calls a member of it, so it has none.
/// </summary>
class NodeContext
{
}
