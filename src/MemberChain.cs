/*
 * Links TreeNode3 nodes from first to last and enumerates them in link order; an int-keyed index
 * and a locked flag are kept alongside.
 */
using System.Collections;
using System.Collections.Generic;

internal sealed partial class MemberChain : IItemCollection, IEnumerable<TreeNode3>, IEnumerable, IConsumer, SetBase, IEnumerable<IItem>
{
  private LayoutContext layout;
  private TreeNode3 first;
  private TreeNode3 last;
  private Dictionary<int, IItem> index;
  private bool locked;

  public MemberChain()
  {
  }

  public MemberChain(LayoutContext parent)
  {
    odr(parent);
  }

  public IEnumerator<TreeNode3> GetEnumerator()
  {
    // Follows vgt() from first until it returns null, so an empty chain yields nothing.
    for (TreeNode3 node = this.first; node != null; node = node.vgt())
      yield return node;
  }
}
