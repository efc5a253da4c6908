/*
 * Turns a point p and a two-coordinate q into one combined value using a loop driven by the bits
 * of config.Modulus(). Integrate scales both coordinates of q by config.Response() and runs
 * IntegrateStep. That loop doubles on every bit, adds on set bits, and folds the a, b, c
 * coefficients from each step into a six-entry accumulator through ApplyStageWeights. Compute then
 * mixes in the private key, public key and generator through ScaleComponents and raises the
 * product to config.Exponent(). The result is wrapped in a PointResult whose context is this
 * visitor, so Store runs Compute again when that result is committed or written.
 */
using System.Threading;

internal sealed class ConfigVisitor : PointOperationBase<CipherContext>
{
    /// <summary>
    /// Kept alongside the base copy so this class can read the session's keys, signature, curve
    /// settings, modulus and challenge.
    /// </summary>
    protected SessionContext config;

    public ConfigVisitor(SessionContext config) : base(config)
    {
        this.config = config;
    }

    public override CipherContext Integrate(IItemCollection p, IItemCollection q, CancellationToken cancellationToken)
    {
        // Duplicate comes before Multiply so the caller's q coordinates are not scaled in place.
        var qx = (IItemCollection)q.First().Duplicate().Multiply(config.Response());
        var qy = (IItemCollection)q.Second().Duplicate().Multiply(config.Response());
        cancellationToken.ThrowIfCancellationRequested();
        return new PointResult(
            this,
            (ICurveSettings)config.CurveSettings(),
            Compute((IIndexed)IntegrateStep(p, qx, qy, cancellationToken), cancellationToken));
    }

    public override void Store(CipherContext value)
    {
        // Uses a default token, so this post-processing cannot be cancelled; the Compute result is
        // combined back into the same value.
        value.Combine(Compute((IIndexed)value, default(CancellationToken)));
    }

    public CipherContext Compute(IIndexed value, CancellationToken cancellationToken)
    {
        // Both terms start as fresh six-entry elements; privateTerm takes private-key scaling,
        // publicTerm takes public-key scaling and is multiplied into privateTerm, then publicTerm
        // is filled again with generator scaling.
        CompositeTerm publicTerm = config.Signature().NewElement();
        CompositeTerm privateTerm = config.Signature().NewElement();
        ScaleComponents(value, (IIndexed)privateTerm, config.PrivateKey());
        ScaleComponents(value, (IIndexed)publicTerm, config.PublicKey());
        privateTerm.Multiply((CipherContext)publicTerm);
        ScaleComponents(value, (IIndexed)publicTerm, config.Generator());
        // The product of publicTerm and value is detached before it is multiplied into
        // privateTerm; the cast to AsyncQuery gives the cancellable Pow with config.Exponent().
        return ((AsyncQuery)privateTerm.Multiply(publicTerm.Multiply((CipherContext)value).Detach()))
            .Pow(config.Exponent(), cancellationToken);
    }

    /// <summary>
    /// Entry 0 is taken unscaled, entry 1 is scaled by factor, entry 2 by power (a differentiated
    /// copy of factor), and entries 3 to 5 by power.Multiply(factor); source entries are duplicated
    /// first so source is left unchanged.
    /// </summary>
    private void ScaleComponents(IIndexed source, IIndexed result, CipherContext factor)
    {
        result.EntryAt(0).Combine(source.EntryAt(0));
        result.EntryAt(1).Combine(source.EntryAt(1).Duplicate().Multiply(factor));
        CipherContext power = factor.Duplicate().Differentiate();
        result.EntryAt(2).Combine(source.EntryAt(2).Duplicate().Multiply(power));
        result.EntryAt(3).Combine(source.EntryAt(3).Duplicate().Multiply(power.Multiply(factor)));
        result.EntryAt(4).Combine(source.EntryAt(4).Duplicate().Multiply(power.Multiply(factor)));
        result.EntryAt(5).Combine(source.EntryAt(5).Duplicate().Multiply(power.Multiply(factor)));
    }

    protected CipherContext IntegrateStep(IItemCollection p, IItemCollection qx, IItemCollection qy, CancellationToken cancellationToken)
    {
        CipherContext px = p.First();
        CipherContext py = p.Second();
        // current is a working copy, so p keeps its coordinates and can serve as the fixed addend
        // px, py for every AddStep.
        var current = (IItemCollection)((CipherContext)p).Duplicate();
        CipherContext currentX = current.First();
        CipherContext currentY = current.Second();
        // These field elements are created once and reused as scratch by every DoubleStep and
        // AddStep call.
        CipherContext a = px.Field().NewElement();
        CipherContext b = a.Duplicate();
        CipherContext c = a.Duplicate();
        CipherContext scratch = a.Duplicate();
        CipherContext extra = a.Duplicate();
        // weights is per-step scratch; accumulator starts at the unit element and gathers every
        // step's weights.
        IIndexed weights = config.Signature().NewElement();
        IIndexed accumulator = config.Signature().CreateUnit();

        // The top bit is never tested because current already starts at p, and bit 0 is handled
        // after the loop; with a 5-bit modulus the loop visits bits 3, 2 and 1.
        for (int bit = config.Modulus().BitLength() - 2; bit > 0; bit--)
        {
            cancellationToken.ThrowIfCancellationRequested();
            DoubleStep(a, b, c, currentX, currentY, extra, scratch);
            ApplyStageWeights(weights, accumulator, a, b, c, (CipherContext)qx, (CipherContext)qy);
            ((CipherContext)current).Conjugate();
            if (config.Modulus().TestBit(bit))
            {
                AddStep(a, b, c, currentX, currentY, px, py, scratch);
                ApplyStageWeights(weights, accumulator, a, b, c, (CipherContext)qx, (CipherContext)qy);
                ((CipherContext)current).Apply((CipherContext)p);
            }
            // Runs once per loop bit, after any add, but not after the final doubling.
            accumulator.Differentiate();
        }

        // The last doubling covers bit 0 and is not followed by an add, whatever that bit's value.
        DoubleStep(a, b, c, currentX, currentY, extra, scratch);
        ApplyStageWeights(weights, accumulator, a, b, c, (CipherContext)qx, (CipherContext)qy);
        return (CipherContext)accumulator;
    }

    protected override void AccumulateLine(IItemCollection point, CipherContext a, CipherContext b, CipherContext c, CipherContext d, CipherContext e)
    {
    }

    /// <summary>
    /// Each call reads accumulator entries and writes only its own weights entry, so the
    /// accumulator is unchanged until the closing Combine; indexes 0 to 2 use mode 2, index 3 uses
    /// mode 1, and indexes 4 and 5 use mode 0.
    /// </summary>
    protected void ApplyStageWeights(IIndexed weights, IIndexed accumulator, CipherContext a, CipherContext b, CipherContext c, CipherContext qx, CipherContext qy)
    {
        UpdateStage(0, 2, 3, 2, weights, accumulator, a, b, c, qx, qy);
        UpdateStage(1, 3, 4, 2, weights, accumulator, a, b, c, qx, qy);
        UpdateStage(2, 4, 5, 2, weights, accumulator, a, b, c, qx, qy);
        UpdateStage(3, 5, 0, 1, weights, accumulator, a, b, c, qx, qy);
        UpdateStage(4, 0, 1, 0, weights, accumulator, a, b, c, qx, qy);
        UpdateStage(5, 1, 2, 0, weights, accumulator, a, b, c, qx, qy);
        ((CipherContext)accumulator).Combine((CipherContext)weights);
    }

    protected void UpdateStage(
        int index,
        int firstIndex,
        int secondIndex,
        int mode,
        IIndexed weights,
        IIndexed accumulator,
        CipherContext a,
        CipherContext b,
        CipherContext c,
        CipherContext qx,
        CipherContext qy)
    {
        // Example for index 3 (first 5, second 0, mode 1): acc[5]·qx·Challenge with both
        // coordinates times a, applied to acc[0]·qy with coordinates times b, then acc[3] with
        // coordinates times c applied last.
        var target = (IItemCollection)weights.EntryAt(index);
        var term = (IItemCollection)accumulator.EntryAt(firstIndex).Duplicate().Multiply(qx);
        // Mode 1 puts Challenge on the qx term before a; mode 2 puts it on the combined target
        // after the a and b terms but before the c term.
        if (mode == 1)
        {
            ((CipherContext)term).Multiply(config.Challenge());
        }
        term.First().Multiply(a);
        term.Second().Multiply(a);
        ((CipherContext)target).Combine(accumulator.EntryAt(secondIndex)).Multiply(qy);
        target.First().Multiply(b);
        target.Second().Multiply(b);
        ((CipherContext)target).Apply((CipherContext)term);
        if (mode == 2)
        {
            ((CipherContext)target).Multiply(config.Challenge());
        }
        ((CipherContext)term).Combine(accumulator.EntryAt(index));
        term.First().Multiply(c);
        term.Second().Multiply(c);
        ((CipherContext)target).Apply((CipherContext)term);
    }
}
