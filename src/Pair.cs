/*
 * Immutable pair of two values with value equality: Equals and GetHashCode combine both elements
 * through their default equality comparers, and ToString formats both, passing null for a null
 * element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Pair<T0, T1>
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T0 first;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly T1 second;

  [DebuggerHidden]
  public Pair(T0 value0, T1 value1)
  {
    this.first = value0;
    this.second = value1;
  }

  public T0 GetFirst()
  {
    return this.first;
  }

  public T1 GetSecond()
  {
    return this.second;
  }

  [DebuggerHidden]
  public override bool Equals(object obj)
  {
    Pair<T0, T1> other = obj as Pair<T0, T1>;
    // Fast path for the same instance; a null obj or one of another type becomes null here and
    // fails the check below.
    if (this == other)
      return true;
    return other != null && EqualityComparer<T0>.Default.Equals(this.first, other.first) && EqualityComparer<T1>.Default.Equals(this.second, other.second);
  }

  [DebuggerHidden]
  public override int GetHashCode()
  {
    // Combines the two hashes with a seed and a multiplier, so swapping the two values usually
    // changes the hash.
    return (-1724521361 + EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.second);
  }

  [DebuggerHidden]
  public override string ToString()
  {
    return string.Format((IFormatProvider) null, StringTable2.pzc(1680915859), this.first != null ? (object) this.first.ToString() : null, this.second != null ? (object) this.second.ToString() : null);
  }
}
