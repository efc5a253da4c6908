/// <summary>
/// Wraps a uint so addresses can be compared, ordered, offset and converted to and from uint;
/// equality, hashing and ordering all use the raw value.
/// </summary>
internal struct Address
{
  private readonly uint value;

  public Address(uint value)
  {
    this.value = value;
  }

  /// <summary>
  /// The cast to int keeps every bit, so values above int.MaxValue hash negative, e.g. 0x80000000
  /// gives int.MinValue.
  /// </summary>
  public override int GetHashCode()
  {
    return (int) this.value;
  }

  public override bool Equals(object obj)
  {
    Address address;
    if (obj is Address)
      address = (Address) obj;
    else
      return false;
    // Comparing as int gives the same answer as comparing the uint values.
    return (int) this.value == (int) address.value;
  }

  public override string ToString()
  {
    return string.Format(StringTable2.pzc(1681038169), this.value.ToString(StringTable2.pzc(1680996564)));
  }

  public static bool operator ==(Address lhs, Address rhs)
  {
    return (int) lhs.value == (int) rhs.value;
  }

  public static bool operator !=(Address lhs, Address rhs)
  {
    return (int) lhs.value != (int) rhs.value;
  }

  public static bool operator <(Address lhs, Address rhs)
  {
    return lhs.value < rhs.value;
  }

  public static bool operator >(Address lhs, Address rhs)
  {
    return lhs.value > rhs.value;
  }

  public static bool operator <=(Address lhs, Address rhs)
  {
    return lhs.value <= rhs.value;
  }

  public static bool operator >=(Address lhs, Address rhs)
  {
    return lhs.value >= rhs.value;
  }

  /// <summary>
  /// This is plain uint arithmetic, so in an unchecked context it wraps, e.g. 0xFFFFFFFF + 2 gives
  /// 1, and subtracting past zero wraps the same way.
  /// </summary>
  public static Address operator +(Address lhs, uint rhs)
  {
    return new Address(lhs.value + rhs);
  }

  public static Address operator -(Address lhs, uint rhs)
  {
    return new Address(lhs.value - rhs);
  }

  public static implicit operator Address(uint value)
  {
    // Zero holds the same value as new Address(0), so both branches give equal results.
    if (value != 0U)
      return new Address(value);
    return Address.Zero;
  }

  public static implicit operator uint(Address value)
  {
    return value.value;
  }

  public static readonly Address Zero = new Address(0U);
}
