/// <summary>
/// Immutable wrapper around one TreeNode table reference.
/// </summary>
internal readonly struct SourceHandle
{
  private readonly TreeNode table;

  public SourceHandle(TreeNode table)
  {
    this.table = table;
  }
}
