/*
 * Wraps a row index for table 53 and converts it both ways between a compact token, which keeps
 * the table and the row as separate values, and a long token with the table in its top byte.
 * Either explicit cast first checks that the token belongs to table 53 and then builds the handle
 * through the private constructor, which range-checks the row. Comparison and hashing use only the
 * row index.
 */
using System;

internal readonly struct TokenHandle53 : IEquatable<TokenHandle53>
{
  private readonly int index;

  /// <summary>
  /// Handles created through this constructor carry a row that RangeChecker.IsValidRow accepted.
  /// </summary>
  private TokenHandle53(int tableIndex)
  {
    if (!RangeChecker.IsValidRow(tableIndex))
      ThrowHelper.ThrowRowOutOfRange((AttributeTarget) (byte) 53, tableIndex);
    this.index = tableIndex;
  }

  public static implicit operator CompactToken(TokenHandle53 handle)
  {
    return new CompactToken(53, handle.index);
  }

  public static implicit operator LongToken(TokenHandle53 handle)
  {
    // 53 << 24 = 0x35000000, so the row sits in the low 24 bits.
    return new LongToken((uint) (889192448L | (long) handle.index));
  }

  /// <summary>
  /// The check against table 53 comes first, and only then does the constructor test the row.
  /// </summary>
  public static explicit operator TokenHandle53(CompactToken token)
  {
    if (token.GetTable() != 53)
      ThrowHelper.ThrowTableMismatch();
    return new TokenHandle53(token.GetRow());
  }

  public static explicit operator TokenHandle53(LongToken token)
  {
    // Tokens must carry the table bits 0x35000000 exactly.
    if (token.GetTableBits() != 889192448U)
      ThrowHelper.ThrowTableMismatch();
    return new TokenHandle53(token.GetRow());
  }

  public static bool operator ==(TokenHandle53 x, TokenHandle53 y)
  {
    return x.index == y.index;
  }

  public override bool Equals(object obj)
  {
    if (obj is TokenHandle53)
      return ((TokenHandle53) obj).index == this.index;
    return false;
  }

  public bool Equals(TokenHandle53 other)
  {
    return this.index == other.index;
  }

  public override int GetHashCode()
  {
    return this.index.GetHashCode();
  }

  public static bool operator !=(TokenHandle53 x, TokenHandle53 y)
  {
    return x.index != y.index;
  }
}
