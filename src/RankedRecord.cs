using System;

/// <summary>
/// Visitable record ordered by rank alone; query plays no part in comparison.
/// </summary>
internal sealed class RankedRecord : EntityBase, IVisitable2, IComparable<RankedRecord>
{
  public uint rank;
  public ItemQuery query;

  public RankedRecord()
  {
  }

  public int CompareTo(RankedRecord other)
  {
    return this.rank.CompareTo(other.rank);
  }
}
