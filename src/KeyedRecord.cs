using System;

/// <summary>
/// Visitable record ordered by key alone; kind and low play no part in comparison.
/// </summary>
internal sealed class KeyedRecord : EntityBase, IVisitable2, IComparable<KeyedRecord>
{
  public ushort kind;
  public uint low;
  public uint key;

  public KeyedRecord()
  {
  }

  public int CompareTo(KeyedRecord other)
  {
    return this.key.CompareTo(other.key);
  }
}
