/// <summary>
/// Immutable wrapper around one TreeNode table reference.
/// </summary>
internal readonly struct SourceWrapper
{
  private readonly TreeNode table;

  public SourceWrapper(TreeNode table)
  {
    this.table = table;
  }
}
