/*
 * Holds the four fields of a pairing setting and a random source, maps between field objects and
 * the indices 0 to 3 (Zr, G1, G2, GT), and evaluates a pairing after checking its inputs.
 * Subclasses install the fields through the protected setters. The pairing map is set separately
 * and must be in place before Pairing reaches a nonzero pair.
 */
using System;
using System.Security.Cryptography;
using System.Threading;

abstract class KeyBase : IFieldContext
{
  protected RandomNumberGenerator random;
  private IContextSource<CipherContext> g1;
  private IContextSource<CipherContext> g2;
  private IContextSource<CipherContext> zr;
  private IContextSource<CipherContext> gt;
  private IVisitor3 pairingMap;

  protected KeyBase(RandomNumberGenerator random)
  {
    // A null generator is replaced with the platform default.
    this.random = random ?? RandomNumberGenerator.Create();
  }

  public virtual bool DisplayName => true;

  public IContextSource<CipherContext> G1 => g1;

  protected void SetG1(IContextSource<CipherContext> c)
  {
    g1 = c;
  }

  public IContextSource<CipherContext> G2 => g2;

  protected void SetG2(IContextSource<CipherContext> c)
  {
    g2 = c;
  }

  public IContextSource<CipherContext> Zr => zr;

  protected void SetZr(IContextSource<CipherContext> c)
  {
    zr = c;
  }

  public int Degree => 2;

  public IContextSource<CipherContext> GetFieldAt(int c)
  {
    switch (c)
    {
      case 0:
        {
          return Zr;
        }

      case 1:
        {
          return G1;
        }

      case 2:
        {
          return G2;
        }

      case 3:
        {
          return GT;
        }

      default:
        {
          throw new ArgumentException(StringTable4.Get(-661678697));
        }
    }
  }

  public IContextSource<CipherContext> GT => gt;

  protected void SetGT(IContextSource<CipherContext> c)
  {
    gt = c;
  }

  public CipherContext Pairing(CipherContext a, CipherContext b, CancellationToken cancellationToken = default(CancellationToken))
  {
    if (!G1.Equals(a.Field))
    {
      throw new ArgumentException(StringTable4.Get(-661678661));
    }

    if (!G2.Equals(b.Field))
    {
      throw new ArgumentException(StringTable4.Get(-661678502));
    }

    // A zero on either side returns a GT zero without consulting the pairing map.
    if (a.IsZero || b.IsZero)
    {
      return GT.NewElement().SetToZero();
    }

    return GetPairingMap().Pairing((IItemCollection)a, (IItemCollection)b, cancellationToken);
  }

  public int GetFieldIndex(IContextSource<CipherContext> c)
  {
    // Matching here is by reference, not Equals as in the field checks of Pairing; an unknown
    // field gives -1.
    if (c == Zr)
    {
      return 0;
    }

    if (c == G1)
    {
      return 1;
    }

    if (c == G2)
    {
      return 2;
    }

    if (c == GT)
    {
      return 3;
    }

    return -1;
  }

  public IVisitor3 GetPairingMap()
  {
    return pairingMap;
  }

  public void SetPairingMap(IVisitor3 c)
  {
    pairingMap = c;
  }
}
