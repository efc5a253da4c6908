/*
 * Provides three shared TypeSymbol equality comparers, built once in the static constructor. One
 * uses structural equality, one compares through cop.rvh with no rule set, and one through cop.rvh
 * with a RuleSet set up by two eyf calls. Every hash comes from ToString, so symbols judged equal
 * must print the same text.
 */
using System.Collections.Generic;

internal static class Comparers
{
  public static readonly IEqualityComparer<TypeSymbol> ReferenceComparer;
  public static readonly IEqualityComparer<TypeSymbol> DefaultComparer;
  public static readonly IEqualityComparer<TypeSymbol> OptionComparer;

  static Comparers()
  {
    Comparers.ReferenceComparer = new Comparers.ReferenceEqualityComparer();
    Comparers.DefaultComparer = new Comparers.OptionEqualityComparer(null);
    RuleSet options = new RuleSet();
    options.eyf(true);
    options.eyf(IEquivalence.dyo());
    Comparers.OptionComparer = new Comparers.OptionEqualityComparer(options);
  }

  private sealed class ReferenceEqualityComparer : IEqualityComparer<TypeSymbol>
  {
    public ReferenceEqualityComparer()
    {
    }

    public bool Equals(TypeSymbol a, TypeSymbol b)
    {
      return TermExtensions.StructurallyEquals(a, b);
    }

    public int GetHashCode(TypeSymbol obj)
    {
      // For symbols whose query is ItemQuery.hxn the hash defers to DefaultComparer, which also
      // hashes ToString, so both paths give the same value.
      if (obj.__nf71aebf8111e554455cda001() == ItemQuery.hxn)
        return Comparers.DefaultComparer.GetHashCode(obj);
      return obj.ToString().GetHashCode();
    }
  }

  private sealed class OptionEqualityComparer : IEqualityComparer<TypeSymbol>
  {
    private readonly RuleSet options;

    public OptionEqualityComparer(RuleSet options = null)
    {
      this.options = options;
    }

    public bool Equals(TypeSymbol a, TypeSymbol b)
    {
      return cop.rvh(a, b, this.options);
    }

    public int GetHashCode(TypeSymbol obj)
    {
      return obj.ToString().GetHashCode();
    }
  }
}
