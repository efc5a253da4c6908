/*
 * Base for elements made of exactly two components, exposing them as a fixed read-only list of two
 * in first-then-second order.
 */
using System.Collections;
using System.Collections.Generic;

abstract class TwoItemList : IElementState, IItemCollection, IReadOnlyList<CipherContext>
{
  protected CipherContext first;
  protected CipherContext second;

  protected TwoItemList(IContextSource<CipherContext> field)
    : base(field)
  {
  }

  public int Count
  {
    get
    {
      return 2;
    }
  }

  /// <summary>
  /// Any index other than 0, including negative or out-of-range ones, returns second.
  /// </summary>
  public CipherContext this[int index] => index == 0 ? first : second;

  public virtual CipherContext First => first;

  public CipherContext Second => second;

  IEnumerable<CipherContext> Enumerate()
  {
    yield return first;
    yield return second;
  }

  public IEnumerator<CipherContext> GetEnumerator()
  {
    return Enumerate().GetEnumerator();
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return Enumerate().GetEnumerator();
  }
}
