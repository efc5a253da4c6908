/// <summary>
/// The descriptor a <see cref="TreeNode6"/> is made with and hands back; no file calls a member of
/// it, so it has none.
/// </summary>
class Descriptor3
{
}
