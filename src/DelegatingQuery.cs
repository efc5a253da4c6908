/*
 * Wraps a PairValue and passes most operations through to the value that the base class's
 * parameterless __naad7f3382c00b3e414ebf745 returns, calling Normalize on each result before
 * returning it. Every override that neither returns this nor forwards throws
 * InvalidOperationException, including all the byte-buffer overrides. The constructor needs a
 * TwoItemList source and stores the normalized forms of its two parts. Normalize returns the
 * wrapper itself rather than unwrapping it.
 */
using System;
using System.Threading;

internal sealed class DelegatingQuery : PairValue
{
    /// <summary>
    /// The casts to TwoItemList throw InvalidCastException unless dataSource is that type, even
    /// though the parameter is typed as PairValue.
    /// </summary>
    public DelegatingQuery(PairValue dataSource)
        : base(dataSource)
    {
        azmi = ((TwoItemList)dataSource).__na86f2a745043ce20b7d926b1().Normalize();
        azmj = ((TwoItemList)dataSource).__n8111fa91292927a030cd623c().Normalize();
        // The fields are set after base(dataSource) has run, so the base constructor sees them
        // unset.
        azlu = true;
    }

    /// <summary>
    /// This override does nothing beyond calling the base. Every forwarding method below starts
    /// from the value it returns.
    /// </summary>
    public override CipherContext __naad7f3382c00b3e414ebf745()
    {
        return base.__naad7f3382c00b3e414ebf745();
    }

    /// <summary>
    /// Returning this keeps a normalized wrapper as a DelegatingQuery, so callers that normalize do
    /// not get the inner value.
    /// </summary>
    public override CipherContext Normalize()
    {
        return this;
    }

    /// <summary>
    /// This override and the others with the same body all raise the same StringTable4 message.
    /// Callers cannot tell which operation failed from the message alone.
    /// </summary>
    public override CipherContext Combine(CipherContext statement)
    {
        throw new InvalidOperationException(StringTable4.airm(-661678829));
    }

    public override CipherContext Offset(int code)
    {
        throw new InvalidOperationException(StringTable4.airm(-661678829));
    }

    public override CipherContext Bind(BigNumber availableScripts)
    {
        throw new InvalidOperationException(StringTable4.airm(-661678829));
    }

    /// <summary>
    /// This shows the forwarding pattern used below: take the base value, apply the same operation
    /// to it, then normalize the result. The result therefore comes from the inner value, not from
    /// another wrapper.
    /// </summary>
    public override CipherContext Conjugate()
    {
        return base.__naad7f3382c00b3e414ebf745().Conjugate().Normalize();
    }

    public override CipherContext __n5debb9062536280de5e59349()
    {
        throw new InvalidOperationException(StringTable4.airm(-661678829));
    }

    public override CipherContext Reset()
    {
        throw new InvalidOperationException(StringTable4.airm(-661678829));
    }

    public override CipherContext Refresh()
    {
        throw new InvalidOperationException(StringTable4.airm(-661678829));
    }

    public override int Measure(byte[] buffer, int offset)
    {
        throw new InvalidOperationException(StringTable4.airm(-661678829));
    }

    public override CipherContext Differentiate()
    {
        return base.__naad7f3382c00b3e414ebf745().Differentiate().Normalize();
    }

    public override CipherContext Detach()
    {
        return base.__naad7f3382c00b3e414ebf745().Detach().Normalize();
    }

    public override CipherContext Clone()
    {
        return base.__naad7f3382c00b3e414ebf745().Clone().Normalize();
    }

    public override CipherContext __naad7f3382c00b3e414ebf745(CipherContext statement)
    {
        return base.__naad7f3382c00b3e414ebf745().__naad7f3382c00b3e414ebf745(statement).Normalize();
    }

    public override CipherContext __n5debb9062536280de5e59349(CipherContext statement)
    {
        return base.__naad7f3382c00b3e414ebf745().__n5debb9062536280de5e59349(statement).Normalize();
    }

    public override CipherContext __naad7f3382c00b3e414ebf745(BigNumber availableScripts)
    {
        return base.__naad7f3382c00b3e414ebf745().__naad7f3382c00b3e414ebf745(availableScripts).Normalize();
    }

    public override CipherContext Divide(CipherContext statement)
    {
        return base.__naad7f3382c00b3e414ebf745().Divide(statement).Normalize();
    }

    /// <summary>
    /// The base value is cast to AsyncQuery, so this throws InvalidCastException when the inner
    /// value is of any other type.
    /// </summary>
    public override CipherContext __nddfa39d552f9ef28a615a6b8(CipherContext statement)
    {
        return ((AsyncQuery)base.__naad7f3382c00b3e414ebf745()).__nddfa39d552f9ef28a615a6b8(statement).Normalize();
    }

    public override CipherContext WriteTo(byte[] buffer, int offset, int count)
    {
        throw new InvalidOperationException(StringTable4.airm(-661678829));
    }

    public override int Decode(byte[] destination)
    {
        throw new InvalidOperationException(StringTable4.airm(-661678829));
    }

    public override int DecodeAt(byte[] destination, int destinationOffset)
    {
        throw new InvalidOperationException(StringTable4.airm(-661678829));
    }

    public override int ReadPrefix(byte[] destination)
    {
        throw new InvalidOperationException(StringTable4.airm(-661678829));
    }

    public override int ReadPrefixAt(byte[] destination, int destinationOffset)
    {
        throw new InvalidOperationException(StringTable4.airm(-661678829));
    }

    public override int ReadFrom(byte[] buffer)
    {
        throw new InvalidOperationException(StringTable4.airm(-661678829));
    }

    /// <summary>
    /// The cancellationToken argument is not passed on. The inner call always receives
    /// default(CancellationToken), so cancelling the caller's token has no effect on it.
    /// </summary>
    public override CipherContext __nddfa39d552f9ef28a615a6b8(BigNumber availableScripts, CancellationToken cancellationToken)
    {
        return ((AsyncQuery)base.__naad7f3382c00b3e414ebf745()).__nddfa39d552f9ef28a615a6b8(availableScripts, default(CancellationToken)).Normalize();
    }

    public override CipherContext GroupBy()
    {
        return base.__naad7f3382c00b3e414ebf745().GroupBy().Normalize();
    }

    public override CipherContext Assign(CipherContext scriptBlockName)
    {
        return base.__naad7f3382c00b3e414ebf745().Assign(scriptBlockName).Normalize();
    }

    public override CipherContext Subtract(CipherContext scriptBlockName)
    {
        return base.__naad7f3382c00b3e414ebf745().Subtract(scriptBlockName).Normalize();
    }

    public override CipherContext __naad7f3382c00b3e414ebf745(int code)
    {
        return base.__naad7f3382c00b3e414ebf745().__naad7f3382c00b3e414ebf745(code).Normalize();
    }

    /// <summary>
    /// Same forwarding pattern as Conjugate: the inner value's Decompose result is normalized
    /// before it is returned.
    /// </summary>
    public override CipherContext Decompose()
    {
        return base.__naad7f3382c00b3e414ebf745().Decompose().Normalize();
    }
}
