/*
 * Models a two-coordinate value whose state field marks either the identity (1) or live
 * coordinates in First and Second (0). Multiply carries the arithmetic: it handles the identity
 * cases, equal coordinates through ApplyCorrection and the general case through a slope, updating
 * this instance in place. Measure, WriteTo, DecodeAt and ReadPrefixAt fill the coordinates from
 * bytes, and UpdateRemainder and WriteTo derive Second from the same A/B expression of First that
 * IsSettled checks.
 */
using System;
using System.Threading;

internal class PairValue : TwoItemList
{
    /// <summary>
    /// 1 marks the identity, whose First and Second are ignored; 0 means the coordinates are live.
    /// Several methods treat any nonzero value as the identity.
    /// </summary>
    public int state;

    public PairValue(IContextSource<CipherContext> source)
        : base(source)
    {
        // Fresh elements come from the context's field, and the value starts as the identity
        // because state is set to 1.
        First = ((IEvaluationContext)(object)source).Field().CreateElement();
        Second = ((IEvaluationContext)(object)source).Field().CreateElement();
        state = 1;
    }

    public PairValue(PairValue other)
        : base(other.GetSource())
    {
        First = other.First.Copy();
        Second = other.Second.Copy();
        state = other.state;
    }

    public override CipherContext Normalize()
    {
        return new DelegatingQuery(this);
    }

    public override CipherContext Copy()
    {
        return new PairValue(this);
    }

    public override CipherContext Combine(CipherContext value)
    {
        // An identity input only sets state to 1 and leaves the old coordinates in place;
        // otherwise value's First and Second are combined into this one's and the result is live.
        PairValue other = (PairValue)(object)value;
        if (other.state != 0)
        {
            state = 1;
            return this;
        }
        First.Combine(other.First);
        Second.Combine(other.Second);
        state = 0;
        return this;
    }

    public override CipherContext Offset(int value)
    {
        // Both 0 and 1 map to the identity; any other number throws NotSupportedException.
        if (value == 0 || value == 1)
        {
            SetIdentity();
            return this;
        }
        throw new NotSupportedException();
    }

    public override CipherContext Bind(BigNumber value)
    {
        if (BigNumber.Zero.Equals(value) || BigNumber.One.Equals(value))
        {
            SetIdentity();
            return this;
        }
        throw new NotSupportedException();
    }

    public override bool IsZero => state == 1;

    public override bool IsIdentity => state == 1;

    public override CipherContext Conjugate()
    {
        // The identity is returned unchanged; a live value with zero Second becomes the identity,
        // and any other goes through ApplyCorrection.
        if (state != 0)
        {
            return this;
        }
        if (Second.IsZero)
        {
            state = 1;
            return this;
        }
        ApplyCorrection();
        return this;
    }

    public override CipherContext SetIdentity()
    {
        state = 1;
        return this;
    }

    public override CipherContext Reset()
    {
        state = 1;
        return this;
    }

    public override CipherContext Refresh()
    {
        // Replaces the value with BasePoint raised to a random number below the field modulus,
        // drawn from the context's random source.
        IEvaluationContext context = (IEvaluationContext)(object)Context;
        Combine(context.BasePoint().Power(BigNumbers.Random(context.Field().Modulus(), context.RandomSource()), default(CancellationToken)));
        return this;
    }

    public override int Measure(byte[] data, int offset)
    {
        // Reads First and then Second from consecutive positions and returns the total byte count;
        // a pair that fails IsSettled becomes the identity instead of raising an error.
        state = 0;
        int length = First.Measure(data, offset);
        length += Second.Measure(data, offset + length);
        if (!IsSettled())
        {
            SetIdentity();
        }
        return length;
    }

    public override CipherContext Differentiate()
    {
        // Same as Conjugate except that any nonzero state is normalized to 1.
        if (state != 0)
        {
            state = 1;
            return this;
        }
        if (Second.IsZero)
        {
            state = 1;
            return this;
        }
        ApplyCorrection();
        return this;
    }

    public override CipherContext Detach()
    {
        if (state != 0)
        {
            state = 1;
            return this;
        }
        state = 0;
        // The same call DecodeAt uses to flip the sign of Second.
        Second.Clone();
        return this;
    }

    public override CipherContext Clone()
    {
        return Detach();
    }

    public override CipherContext Add(CipherContext value)
    {
        Multiply(value);
        return this;
    }

    public override CipherContext Multiply(CipherContext value)
    {
        if (state != 0)
        {
            Combine(value);
            return this;
        }
        PairValue other = (PairValue)(object)value;
        if (other.state != 0)
        {
            return this;
        }
        // Equal First with equal Second goes through ApplyCorrection, or gives the identity when
        // Second is zero; equal First with differing Second gives the identity.
        if (First.Equals(other.First))
        {
            if (Second.Equals(other.Second))
            {
                if (Second.IsZero)
                {
                    state = 1;
                    return this;
                }
                ApplyCorrection();
                return this;
            }
            state = 1;
            return this;
        }
        // The slope and both new coordinates are computed from the old coordinates before either
        // is overwritten; combining into First earlier would feed its new value into the third
        // line.
        CipherContext slope = other.Second.Copy().Assign(Second).Multiply(other.First.Copy().Assign(First).Detach());
        CipherContext first = slope.Copy().Differentiate().Assign(First).Assign(other.First);
        CipherContext second = First.Copy().Assign(first).Multiply(slope).Assign(Second);
        First.Combine(first);
        Second.Combine(second);
        state = 0;
        return this;
    }

    public override CipherContext Scale(BigNumber value)
    {
        return (PairValue)(object)Power(value, default(CancellationToken));
    }

    public override CipherContext Divide(CipherContext value)
    {
        return Raise(value);
    }

    public override bool HasSquareRoot
    {
        get
        {
            // An even modulus always reports true; otherwise a copy is raised to (modulus − 1) / 2
            // and tested for the identity, as in Euler's criterion, so modulus 7 gives exponent 3.
            if (BigNumbers.IsEven(Context.Modulus()))
            {
                return true;
            }
            return ((AsyncQuery)Copy()).Power(Context.Modulus().Subtract(BigNumber.One).Divide(BigNumber.Two), default(CancellationToken)).IsIdentity;
        }
    }

    public override bool Equals(object other)
    {
        return Matches(other as PairValue);
    }

    public override bool Equals(CipherContext other)
    {
        return Matches((object)other as PairValue);
    }

    private bool Matches(PairValue other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        if (other == null)
        {
            return false;
        }
        IEvaluationContext context = (IEvaluationContext)(object)Context;
        // With an EqualityScalar, values match when their difference raised to it is the identity;
        // otherwise two identities match whatever their stored coordinates, and an identity never
        // matches a live value.
        if (context.EqualityScalar() != null)
        {
            return ((AsyncQuery)Copy().Subtract(other)).Power(context.EqualityScalar(), default(CancellationToken)).IsIdentity;
        }
        if (state != 0 || other.state != 0)
        {
            return state != 0 && other.state != 0;
        }
        return First.Equals(other.First) && Second.Equals(other.Second);
    }

    public override int GetHashCode()
    {
        return 31 ^ First.GetHashCode() ^ Second.GetHashCode();
    }

    public override CipherContext Raise(CipherContext value)
    {
        // The exponent comes from ToBigNumber, which yields zero for the identity and throws for
        // any other value.
        Power(value.ToBigNumber(), default(CancellationToken));
        return this;
    }

    public override BigNumber ToBigNumber()
    {
        if (IsIdentity)
        {
            return BigNumber.Zero;
        }
        throw new InvalidOperationException(StringTable4.Get(-661678743));
    }

    public override byte[] ToByteArray()
    {
        byte[] first = First.ToByteArray();
        byte[] second = Second.ToByteArray();
        byte[] result = new byte[first.Length + second.Length];
        Buffer.BlockCopy(first, 0, result, 0, first.Length);
        Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
        return result;
    }

    public override CipherContext WriteTo(byte[] data, int offset, int length)
    {
        // Takes First from data, then computes First's A/B expression; while that has no square
        // root, First is changed through Differentiate and Add(remainder.Reset()) and the
        // expression is recomputed.
        state = 0;
        First.WriteTo(data, offset, length);
        IEvaluationContext context = (IEvaluationContext)(object)Context;
        CipherContext remainder = context.Field().CreateElement();
        while (true)
        {
            remainder.Combine(First).Differentiate().Add(context.A()).Multiply(First).Add(context.B());
            if (remainder.HasSquareRoot)
            {
                break;
            }
            First.Differentiate().Add(remainder.Reset());
        }
        // Second becomes the Decompose of the accepted expression, flipped with Clone when
        // negative so its sign ends up zero or positive; a cofactor, when present, then scales the
        // result.
        Second.Combine(remainder).Decompose();
        if (Second.Sign < 0)
        {
            Second.Clone();
        }
        if (context.Cofactor() != null)
        {
            Scale(context.Cofactor());
        }
        return this;
    }

    public override int Sign
    {
        get
        {
            if (state != 0)
            {
                return 0;
            }
            return Second.Sign;
        }
    }

    public override string ToString()
    {
        return string.Format(StringTable4.Get(-661678835), First, Second, state);
    }

    /// <summary>
    /// First's byte length plus one flag byte, so a 32-byte First gives 33; the flag is 1 only when
    /// Second is positive.
    /// </summary>
    public override int CompressedLength => First.GetByteLength() + 1;

    public override byte[] ToCompressedBytes()
    {
        byte[] first = First.ToByteArray();
        byte[] result = new byte[CompressedLength];
        Buffer.BlockCopy(first, 0, result, 0, first.Length);
        if (Second.Sign > 0)
        {
            result[first.Length] = 1;
        }
        else
        {
            result[first.Length] = 0;
        }
        return result;
    }

    public override int Decode(byte[] data)
    {
        return DecodeAt(data, 0);
    }

    public override int DecodeAt(byte[] data, int offset)
    {
        // Second is rebuilt from First by UpdateRemainder, then flipped with Clone if its sign
        // disagrees with the flag byte: 1 asks for positive, anything else for non-positive. The
        // returned count includes the flag byte.
        int length = First.Measure(data, offset);
        UpdateRemainder();
        if (data[offset + length] == 1)
        {
            if (Second.Sign < 0)
            {
                Second.Clone();
            }
        }
        else if (Second.Sign > 0)
        {
            Second.Clone();
        }
        return length + 1;
    }

    public override int PrefixLength => First.GetByteLength();

    public override byte[] ToPrefixBytes()
    {
        return First.ToByteArray();
    }

    public override int ReadPrefix(byte[] data)
    {
        return ReadPrefixAt(data, 0);
    }

    public override int ReadPrefixAt(byte[] data, int offset)
    {
        // The prefix holds only First, so Second keeps whatever sign the Decompose in
        // UpdateRemainder produces.
        int length = First.Measure(data, offset);
        UpdateRemainder();
        return length;
    }

    public bool IsSettled()
    {
        // The identity always counts as settled; a live value is settled when its A/B expression
        // of First equals Second after Differentiate.
        if (state != 0)
        {
            return true;
        }
        IEvaluationContext context = (IEvaluationContext)(object)Context;
        CipherContext right = context.Field().CreateElement();
        CipherContext left = context.Field().CreateElement();
        right.Combine(First).Differentiate().Add(context.A()).Multiply(First).Add(context.B());
        left.Combine(Second).Differentiate();
        return right.Equals(left);
    }

    protected void ApplyCorrection()
    {
        IEvaluationContext context = (IEvaluationContext)(object)Context;
        // The slope is three times First after Differentiate, plus A, multiplied by Second after
        // Conjugate and Detach; as in Multiply, both new coordinates are built from the old First
        // before it is overwritten.
        CipherContext slope = First.Copy().Differentiate().Scale(3).Add(context.A()).Multiply(Second.Copy().Conjugate().Detach());
        CipherContext first = slope.Copy().Differentiate().Assign(First.Copy().Conjugate());
        CipherContext second = First.Copy().Assign(first).Multiply(slope).Assign(Second);
        First.Combine(first);
        Second.Combine(second);
        state = 0;
    }

    protected void UpdateRemainder()
    {
        IEvaluationContext context = (IEvaluationContext)(object)Context;
        // Marks the value live and sets Second to the Decompose of First's A/B expression.
        state = 0;
        Second.Combine(First.Copy().Differentiate().Add(context.A()).Multiply(First).Add(context.B()).Decompose());
    }
}
