/*
 * Wraps one field element, Inner, and forwards arithmetic, serialization and comparison to it,
 * returning itself so calls chain. Every operation that takes another CipherContext casts it to
 * PointResult and uses its Inner, so mixing in another type throws InvalidCastException. Commit
 * and WriteTo also pass Inner to the context visitor's Store. In ConfigVisitor, Store combines a
 * Compute result back into it. Equality and hashing depend on Inner alone.
 */
using System;
using System.Threading;

internal class PointResult : IElementState, IEquatable<PointResult>
{
    /// <summary>
    /// Receives Store calls from Commit and WriteTo.
    /// </summary>
    protected IVisitor3 context;
    public CipherContext Inner;

    public PointResult(IVisitor3 context, ICurveSettings settings) : base(settings)
    {
        this.context = context;
        // Starts from a fresh element of the settings' field, reset before use.
        Inner = settings.Field().NewElement().Reset();
    }

    public PointResult(IVisitor3 context, ICurveSettings settings, CipherContext inner) : base(settings)
    {
        this.context = context;
        Inner = inner;
    }

    /// <summary>
    /// Shares other's Inner instead of copying it, so changes made through either object show in
    /// both; Duplicate gives an independent Inner.
    /// </summary>
    public PointResult(PointResult other) : base(other.Settings)
    {
        context = other.context;
        Inner = other.Inner;
    }

    public override CipherContext Normalize()
    {
        // Already-normalized results are returned as they are; others are wrapped in a
        // NormalizedContext.
        if (IsNormalized())
            return this;
        return new NormalizedContext(this);
    }

    public override CipherContext Duplicate() =>
        new PointResult(context, (ICurveSettings)Settings, Inner.Duplicate());

    public override CipherContext Combine(CipherContext other)
    {
        Inner.Combine(((PointResult)other).Inner);
        return this;
    }

    public override CipherContext Offset(int value)
    {
        Inner.Offset(value);
        return this;
    }

    public override CipherContext Bind(BigNumber value)
    {
        Inner.Bind(value);
        return this;
    }

    /// <summary>
    /// The identity test is the same as the zero test on Inner.
    /// </summary>
    public override bool IsIdentity => IsZero;

    public override bool IsZero => Inner.IsZero;

    public override CipherContext Clear()
    {
        Inner.Reset();
        return this;
    }

    public override CipherContext Reset()
    {
        Inner.Reset();
        return this;
    }

    public override CipherContext Commit()
    {
        Inner.Commit();
        // Store runs after Inner.Commit, so the visitor works on the committed value.
        context.Store(Inner);
        return this;
    }

    public override CipherContext WriteTo(byte[] buffer, int offset, int count)
    {
        Inner.WriteTo(buffer, offset, count);
        // As with Commit, the visitor's Store runs after Inner has been written.
        context.Store(Inner);
        return this;
    }

    public override int ReadFrom(byte[] buffer) => Inner.ReadFrom(buffer);

    public override int Measure(byte[] buffer, int offset) => Inner.Measure(buffer, offset);

    public override CipherContext Detach()
    {
        Inner.Detach();
        return this;
    }

    /// <summary>
    /// Returns this same object after detaching Inner, not a new instance.
    /// </summary>
    public override CipherContext Clone() => Detach();

    /// <summary>
    /// Apply maps to Multiply and Assign to Subtract, which is what UpdateStage's Apply calls reach
    /// when given PointResult values.
    /// </summary>
    public override CipherContext Apply(CipherContext other) => Multiply(other);

    public override CipherContext Assign(CipherContext other) => Subtract(other);

    public override CipherContext Subtract(CipherContext other)
    {
        Inner.Subtract(((PointResult)other).Inner);
        return this;
    }

    public override CipherContext Multiply(CipherContext other)
    {
        Inner.Multiply(((PointResult)other).Inner);
        return this;
    }

    public override CipherContext Exponentiate(BigNumber exponent) => Pow(exponent, default(CancellationToken));

    public override CipherContext Pow(BigNumber exponent, CancellationToken cancellationToken = default)
    {
        ((AsyncQuery)Inner).Pow(exponent, cancellationToken);
        return this;
    }

    public override bool Equals(object obj)
    {
        // Anything that is not a PointResult, null included, compares unequal.
        var other = obj as PointResult;
        if (other == null)
            return false;
        return Equals(other);
    }

    public override bool Equals(CipherContext value)
    {
        var other = value as PointResult;
        if (other == null)
            return false;
        return Equals(other);
    }

    public bool Equals(PointResult other)
    {
        if (ReferenceEquals(this, other))
            return true;
        if (ReferenceEquals(other, null))
            return false;
        return Inner.Equals(other.Inner);
    }

    /// <summary>
    /// Hashing Inner keeps this consistent with Equals, which compares Inner.
    /// </summary>
    public override int GetHashCode() => Inner.GetHashCode();

    public override CipherContext Pow(CipherContext exponent)
    {
        ((AsyncQuery)Inner).Pow(exponent);
        return this;
    }

    public override BigNumber ToBigNumber() => Inner.ToBigNumber();

    public override byte[] ToByteArray() => Inner.ToByteArray();

    public override string ToString() => Inner.ToString();
}
