/*
 * Polynomial helpers over elements whose coefficients are reached by index: scaling every
 * coefficient by one value, and long division that yields either a quotient and a remainder or
 * only a remainder. Each routine reads sizes through Degree or EntryList, writes its output into a
 * fresh or caller-supplied element through Combine, and trims leading zeroes before returning.
 */
using System;

sealed class Auxiliary
{
  public static BlockSource MultiplyScalar(CipherContext scalar, BlockSource polynomial)
  {
    // The result is sized to the input's entry count so that EntryAt(i) exists for every i; an
    // empty polynomial yields an empty result.
    int count = ((EntryCollection3)polynomial).EntryList().Count;
    BlockSource result = ((Hasher)((IElementState)polynomial).Field).NewElement();
    result.EnsureSize(count);

    for (int i = 0; i < count; ++i)
    {
      result.EntryAt(i).Combine(scalar).Multiply(polynomial.EntryAt(i));
    }

    result.RemoveLeadingZeroes();

    return result;
  }

  public static void DividePolynomial(CipherContext quotient, CipherContext remainder, BlockSource dividend, BlockSource divisor)
  {
    if (((IElementState)divisor).IsZero)
    {
      throw new ArgumentException(StringTable4.Get(-661678648));
    }

    int i, j, k;
    int c = ((EntryCollection3)divisor).Degree();
    j = ((EntryCollection3)dividend).Degree();

    // A divisor of higher degree leaves the dividend as the remainder and a zero quotient.
    if (c > j)
    {
      remainder.Combine((CipherContext)dividend);
      quotient.SetToZero();
      return;
    }

    // The degrees drive the loop: with dividend degree 5 and divisor degree 2, i starts at 3, pi
    // gets 4 slots, and the loop runs i = 3, 2, 1, 0 against top entries j = 5, 4, 3, 2.
    i = j - c;

    BlockSource p0 = (BlockSource)((IElementState)dividend).Duplicate();
    BlockSource pi = (BlockSource)((IElementState)dividend).Field.NewElement();
    pi.EnsureSize(i + 1);

    CipherContext c1 = ((Hasher)((IElementState)dividend).Field).GetTargetField().NewElement();
    CipherContext c2;
    // The divisor's top coefficient is detached once, before the loop, and reused for every
    // quotient coefficient.
    CipherContext c3 = divisor.EntryAt(c).Duplicate().Detach();

    while (i >= 0)
    {
      c2 = pi.EntryAt(i);
      c2.Combine(c3).Multiply(p0.EntryAt(j));

      for (k = 0; k <= c; ++k)
      {
        c1.Combine(c2).Multiply(divisor.EntryAt(k));
        p0.EntryAt(k + i).Assign(c1);
      }

      --i;
      --j;
    }

    p0.RemoveLeadingZeroes();

    quotient.Combine((CipherContext)pi);
    remainder.Combine((CipherContext)p0);
  }

  public static void RemainderPolynomial(CipherContext remainder, BlockSource dividend, BlockSource divisor)
  {
    if (((IElementState)divisor).IsZero)
    {
      throw new ArgumentException(StringTable4.Get(-661678648));
    }

    int i, j, k;
    int c = ((EntryCollection3)divisor).Degree();
    j = ((EntryCollection3)dividend).Degree();

    if (c > j)
    {
      remainder.Combine((CipherContext)dividend);
      return;
    }

    i = j - c;

    BlockSource p0 = (BlockSource)((IElementState)dividend).Duplicate();
    // pi is still built and filled as scratch for the per-step coefficient, though only p0 is
    // returned.
    BlockSource pi = (BlockSource)((IElementState)dividend).Field.NewElement();
    pi.EnsureSize(i + 1);

    CipherContext c1 = ((Hasher)((IElementState)dividend).Field).GetTargetField().NewElement();
    CipherContext c2;
    CipherContext c3 = divisor.EntryAt(c).Duplicate().Detach();

    while (i >= 0)
    {
      c2 = pi.EntryAt(i);
      c2.Combine(c3).Multiply(p0.EntryAt(j));

      for (k = 0; k <= c; ++k)
      {
        c1.Combine(c2).Multiply(divisor.EntryAt(k));
        p0.EntryAt(k + i).Assign(c1);
      }

      --i;
      --j;
    }

    p0.RemoveLeadingZeroes();

    remainder.Combine((CipherContext)p0);
  }
}
