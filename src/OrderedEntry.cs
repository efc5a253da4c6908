using System;

/// <summary>
/// Visitable entry ordered by order alone; address plays no part in comparison.
/// </summary>
internal sealed class OrderedEntry : EntityBase, IVisitable2, IComparable<OrderedEntry>
{
  public Address address;
  public uint order;

  public OrderedEntry()
  {
  }

  public int CompareTo(OrderedEntry other)
  {
    return this.order.CompareTo(other.order);
  }
}
