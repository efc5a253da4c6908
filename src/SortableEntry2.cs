/*
 * Orders entries by comparing the key SortKey derives from each entry, using that key's own
 * CompareTo.
 */
using System;

internal sealed partial class SortableEntry2 : EntityBase, IVisitable2, IComparable<SortableEntry2>
{
  public ItemQuery first;
  public ItemQuery second;
  public uint order;

  public SortableEntry2()
  {
  }

  public int CompareTo(SortableEntry2 other)
  {
    return SortKey(this).CompareTo(SortKey(other));
  }
}
