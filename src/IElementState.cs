/*
 * Shared base for field elements that holds the owning field and builds derived operations on top
 * of the abstract Combine, Multiply, Add, Reset and Detach that each subclass supplies. These
 * derived operations include power, scaling by an int and self products. Pow sends nonzero
 * exponents to a left-to-right windowed method. That method picks a window width from the
 * exponent's bit length and precomputes powers of this element. It then writes the result back
 * into this element through Combine.
 */
using System;
using System.Collections.Generic;
using System.Threading;

abstract partial class IElementState : CipherContext, AsyncQuery, IEquatable<CipherContext>
{
  protected IContextSource<CipherContext> field;
  protected bool isFrozen;

  public abstract CipherContext Combine(CipherContext element);

  public abstract CipherContext Offset(int value);

  public abstract CipherContext Bind(BigNumber value);

  public abstract CipherContext WriteTo(byte[] buffer, int startIndex, int length);

  public abstract CipherContext Reset();

  public abstract CipherContext Detach();

  public abstract CipherContext Clone();

  public abstract CipherContext Add(CipherContext element);

  public abstract CipherContext Multiply(CipherContext element);

  public abstract CipherContext Multiply(BigNumber value);

  public abstract bool Equals(CipherContext other);

  public IElementState(IContextSource<CipherContext> field)
  {
    this.field = field;
  }

  public bool IsFrozen => isFrozen;

  public IContextSource<CipherContext> Field
  {
    get => field;
  }

  public int LengthInBytes
  {
    get => field.LengthInBytes;
  }

  public virtual int ReadFrom(byte[] array)
  {
    return Measure(array, 0);
  }

  public virtual CipherContext Pow(BigNumber exponent, CancellationToken cancellationToken = default(CancellationToken))
  {
    // A zero exponent short-circuits to Reset without building any window.
    if (BigNumber.Zero.Equals(exponent))
    {
      Reset();
      return this;
    }

    PowWindowed(exponent, cancellationToken);

    return this;
  }

  public virtual CipherContext Pow(CipherContext exponent)
  {
    return Pow(exponent.ToBigNumber(), default(CancellationToken));
  }

  public AsyncQuery CreatePowerTable()
  {
    return new WindowedPowerTable(this, 5);
  }

  public virtual CipherContext GroupBy()
  {
    return Multiply(field.NewElement().Offset(2).Detach());
  }

  public virtual CipherContext Assign(CipherContext element)
  {
    Add(element.Duplicate().Clone());

    return this;
  }

  public virtual CipherContext Subtract(CipherContext element)
  {
    return Multiply(element.Duplicate().Detach());
  }

  public virtual CipherContext Multiply(int value)
  {
    Multiply(field.NewElement().Offset(value));

    return this;
  }

  public virtual byte[] ToCanonicalBytes()
  {
    return ToBytes();
  }

  public virtual CipherContext Divide(CipherContext element)
  {
    return Multiply(element.ToBigNumber());
  }

  public virtual CipherContext Differentiate()
  {
    // PowWindowed calls this on its accumulator once per exponent bit.
    return Multiply(this);
  }

  public virtual CipherContext Conjugate()
  {
    return Add(this);
  }

  protected int OptimalWindowSize(BigNumber exponent)
  {
    // For a 256-bit exponent this returns 4 (above 157, not above 474); exponents of 47 bits or
    // fewer get 2, so the window is never narrower than 2.
    int bits = exponent.BitLength();
    if (bits > 9065)
    {
      return 8;
    }
    if (bits > 3529)
    {
      return 7;
    }
    if (bits > 1324)
    {
      return 6;
    }
    if (bits > 474)
    {
      return 5;
    }
    if (bits > 157)
    {
      return 4;
    }
    if (bits > 47)
    {
      return 3;
    }
    return 2;
  }

  protected List<CipherContext> BuildWindow(int size)
  {
    if (size < 1)
    {
      return null;
    }

    // A width of w gives 2^w entries: entry 0 comes from NewOneElement and each later entry is the
    // previous one times this element, so index word covers every value a w-bit window can hold.
    int count = 1 << size;
    List<CipherContext> window = new List<CipherContext>(count);
    window.Add(field.NewOneElement());

    for (int i = 1; i < count; i++)
    {
      window.Add(window[i - 1].Duplicate().Multiply(this));
    }

    return window;
  }

  protected void PowWindowed(BigNumber exponent, CancellationToken cancellationToken)
  {
    if (exponent.Signum() == 0)
    {
      Reset();
      return;
    }

    int bit;
    int word = 0;
    int wordBits = 0;
    int inWord;
    CipherContext result;
    int windowSize = OptimalWindowSize(exponent);
    int bitValue;
    List<CipherContext> window = BuildWindow(windowSize);

    result = field.NewElement().Reset();
    inWord = 0;

    for (bit = exponent.BitLength() - 1; bit >= 0; bit--)
    {
      cancellationToken.ThrowIfCancellationRequested();

      result.Differentiate();
      bitValue = exponent.TestBit(bit) ? 1 : 0;

      // For exponent 5 (binary 101) with width 2, bit 2 opens word 1. Bit 1 extends it to word 2
      // and multiplies by window[2]. Bit 0 opens word 1 again and, being the last bit, multiplies
      // by window[1].
      if (inWord != 0 || bitValue != 0)
      {
        if (inWord == 0)
        {
          inWord = 1;
          word = 1;
          wordBits = 1;
        }
        else
        {
          word = (word << 1) + bitValue;
          wordBits++;
        }

        if (wordBits == windowSize || bit == 0)
        {
          result.Multiply(window[word]);
          inWord = 0;
        }
      }
    }

    // Combine is reached only after the loop, so a cancellation thrown inside the loop skips this
    // write-back.
    Combine(result);
  }

  protected string[] Tokenize(string tokenString)
  {
    // Splits on commas only; entries are not trimmed and empty entries are kept.
    return tokenString.Split(new[] { ',' });
  }
}
