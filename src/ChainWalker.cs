internal sealed partial class ChainWalker : IConsumer
{
  private TreeNode3 node1;
  private TreeNode3 node2;
  private TreeNode3 node3;
  private TreeNode3 node4;
  private TreeNode3 node5;
  private TreeNode3 node6;
  private TypeSymbol type;
  private cam owner;

  public ChainWalker(cam parent)
  {
    // The parent goes through oeh rather than being assigned to owner directly.
    oeh(parent);
  }
}
