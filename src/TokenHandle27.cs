/*
 * Wraps a row index for table 27 and converts it to and from two token forms: a compact token that
 * holds the table and the row apart, and a long token that packs the table into its top byte. The
 * private constructor is reached through the explicit casts, which check the table number before
 * the row is range-checked. Equality and hashing look at the row index alone.
 */
using System;

internal readonly struct TokenHandle27 : IEquatable<TokenHandle27>
{
  private readonly int index;

  /// <summary>
  /// Every handle made through this constructor has passed RangeChecker.IsValidRow, since it is the
  /// only declared constructor taking a row.
  /// </summary>
  private TokenHandle27(int tableIndex)
  {
    if (!RangeChecker.IsValidRow(tableIndex))
      ThrowHelper.ThrowRowOutOfRange((AttributeTarget) (byte) 27, tableIndex);
    this.index = tableIndex;
  }

  public static implicit operator CompactToken(TokenHandle27 handle)
  {
    return new CompactToken(27, handle.index);
  }

  public static implicit operator LongToken(TokenHandle27 handle)
  {
    // 27 << 24 = 0x1B000000, so the row sits in the low 24 bits.
    return new LongToken((uint) (452984832L | (long) handle.index));
  }

  public static explicit operator TokenHandle27(CompactToken token)
  {
    // The table check runs before the row check in the constructor.
    if (token.GetTable() != 27)
      ThrowHelper.ThrowTableMismatch();
    return new TokenHandle27(token.GetRow());
  }

  public static explicit operator TokenHandle27(LongToken token)
  {
    // Tokens must carry the table bits 0x1B000000 exactly.
    if (token.GetTableBits() != 452984832U)
      ThrowHelper.ThrowTableMismatch();
    return new TokenHandle27(token.GetRow());
  }

  public static bool operator ==(TokenHandle27 x, TokenHandle27 y)
  {
    return x.index == y.index;
  }

  public override bool Equals(object obj)
  {
    if (obj is TokenHandle27)
      return ((TokenHandle27) obj).index == this.index;
    return false;
  }

  public bool Equals(TokenHandle27 other)
  {
    return this.index == other.index;
  }

  public override int GetHashCode()
  {
    return this.index.GetHashCode();
  }

  public static bool operator !=(TokenHandle27 x, TokenHandle27 y)
  {
    return x.index != y.index;
  }
}
