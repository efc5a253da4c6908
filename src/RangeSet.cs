/*
 * Holds one range per dimension, each stored as a ProtocolVersion of lower and upper bounds.
 * Constructors build the ranges from Bounds or as zero ranges. FormatRanges renders them in
 * brackets for the label, the text form and the cache key. IsDescendantOf compares two sets only
 * when their range counts agree.
 */
using System.Text;

internal sealed class RangeSet : ChainLink, Element5, IActivatable, IDocumentItem, ArgumentItem, ExpressionNode, IAttributeSource
{
    private readonly ItemCollection3 ranges;

    internal RangeSet(ScopedItem item, Bounds bounds)
        : base(item)
    {
        ranges = new ItemCollection3(this);
        // Each dimension gets one range. Dimensions below Stride start at YIndices and span
        // XIndices entries, so YIndices 1 and XIndices 3 give 1..3. Those from Stride up to arhe
        // get 0..XIndices-1, and the rest stay 0..0.
        for (int i = 0; i < bounds.arhd; i++)
        {
            int lower = 0;
            int upper = 0;
            if (i < bounds.arhe)
            {
                if (i < bounds.Stride)
                {
                    lower = bounds.YIndices[i];
                    upper = bounds.YIndices[i] + bounds.XIndices[i] - 1;
                }
                else
                {
                    upper = bounds.XIndices[i] - 1;
                }
            }
            ranges.Add(new ProtocolVersion(lower, upper));
        }
    }

    public RangeSet(ScopedItem item, int count)
        : base(item)
    {
        ranges = new ItemCollection3(this);
        for (int i = 0; i < count; i++)
        {
            ranges.Add(ProtocolVersion.Zero);
        }
    }

    public RangeSet(ScopedItem item)
        : this(item, 1)
    {
        // The one-argument form holds a single zero range and is marked as an array.
        kind = ArgumentKind2.Array;
    }

    public ItemCollection3 GetRanges()
    {
        return ranges;
    }

    public int GetRangeCount()
    {
        return ranges.Count;
    }

    public bool IsSingleZeroRange()
    {
        if (GetRangeCount() != 1)
            return false;
        return ranges[0].Minor() == 0;
    }

    protected internal override string LabelCore()
    {
        return base.LabelCore() + FormatRanges();
    }

    protected internal override string __n6dfbe20226196d20abedf0db(string value)
    {
        return base.__n6dfbe20226196d20abedf0db(value) + FormatRanges();
    }

    /// <summary>
    /// A comma goes in for every range but the last, and a range's text only when it is non-empty,
    /// so no ranges give "[]" and two empty-text ranges give "[,]".
    /// </summary>
    private string FormatRanges()
    {
        StringBuilder builder = new StringBuilder();
        builder.Append('[');
        for (int i = 0; i < ranges.Count; i++)
        {
            string text = ranges[i].ToString();
            if (i < ranges.Count - 1)
            {
                builder.Append(',');
            }
            if (text.Length > 0)
            {
                builder.Append(' ');
                builder.Append(text);
            }
        }
        builder.Append(']');
        return builder.ToString();
    }

    public RangeSet CopyRanges()
    {
        RangeSet copy = new RangeSet(__nd5f260604f7d41bc459262c2());
        // The constructor used above seeds one zero range, so it is cleared before the source
        // ranges are added.
        copy.GetRanges().Clear();
        foreach (ProtocolVersion range in GetRanges())
        {
            copy.GetRanges().Add(range);
        }
        return copy;
    }

    public override ChainLink Clone()
    {
        return CopyRanges();
    }

    public bool IsTrivial()
    {
        if (GetRanges() == null)
            return true;
        if (GetRanges().Count > 1)
            return false;
        return !GetRanges()[0].IsNonZero();
    }

    internal override bool IsDescendantOf(ScopedItem other)
    {
        if (other == null)
            return false;
        RangeSet otherSet = other as RangeSet;
        if (otherSet == null)
            return ScopedItem.asbo(this, other);
        // When the counts agree, the item from __nd5f260604f7d41bc459262c2 is matched against the
        // target from bjaf: by IsBoundTo if the target's GetDisplayName() is true, otherwise by
        // IsDescendantOf.
        if (otherSet.GetRangeCount() != GetRangeCount())
            return false;
        ScopedItem target = NodeSequences.bjaf(otherSet);
        if (target.GetDisplayName())
            return __nd5f260604f7d41bc459262c2().IsBoundTo(target);
        return __nd5f260604f7d41bc459262c2().IsDescendantOf(target);
    }

    bool ArgumentItem.__n010aa207e488d284219e9d4c()
    {
        return true;
    }

    bool Element5.__n8a2bafeceb3ac88b895ae608()
    {
        return true;
    }

    protected override string GetCachedKey()
    {
        // Appending the formatted ranges makes sets with different ranges produce different keys.
        return string.Concat(__nd5f260604f7d41bc459262c2().GetRoot().__nf49c87b1aeb456626b8837b0(), FormatRanges());
    }
}
