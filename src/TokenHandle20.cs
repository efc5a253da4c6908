/*
 * Typed handle for rows of table 20. It converts to a CompactToken, or to a LongToken with the
 * table number in the top byte, and it converts back only when the token's table matches. The row
 * is range-checked on construction, and equality compares the row alone.
 */
using System;

internal readonly struct TokenHandle20 : IEquatable<TokenHandle20>
{
  private readonly int index;

  private TokenHandle20(int tableIndex)
  {
    if (!RangeChecker.IsValidRow(tableIndex))
      ThrowHelper.ThrowRowOutOfRange((AttributeTarget) (byte) 20, tableIndex);
    // The row is stored only after IsValidRow passes; a failing row goes to ThrowRowOutOfRange
    // first.
    this.index = tableIndex;
  }

  public static implicit operator CompactToken(TokenHandle20 handle)
  {
    return new CompactToken(20, handle.index);
  }

  public static implicit operator LongToken(TokenHandle20 handle)
  {
    // 20 shifted left by 24 bits is 335544320, so row 5 becomes 0x14000005.
    return new LongToken((uint) (335544320L | (long) handle.index));
  }

  public static explicit operator TokenHandle20(CompactToken token)
  {
    if (token.GetTable() != 20)
      ThrowHelper.ThrowTableMismatch();
    // A wrong table throws before the row is read.
    return new TokenHandle20(token.GetRow());
  }

  public static explicit operator TokenHandle20(LongToken token)
  {
    // GetTableBits() must give exactly the table bits, 0x14000000.
    if (token.GetTableBits() != 335544320U)
      ThrowHelper.ThrowTableMismatch();
    return new TokenHandle20(token.GetRow());
  }

  public static bool operator ==(TokenHandle20 x, TokenHandle20 y)
  {
    return x.index == y.index;
  }

  public override bool Equals(object obj)
  {
    if (obj is TokenHandle20)
      return ((TokenHandle20) obj).index == this.index;
    return false;
  }

  public bool Equals(TokenHandle20 other)
  {
    return this.index == other.index;
  }

  public override int GetHashCode()
  {
    return this.index.GetHashCode();
  }

  public static bool operator !=(TokenHandle20 x, TokenHandle20 y)
  {
    return x.index != y.index;
  }
}
