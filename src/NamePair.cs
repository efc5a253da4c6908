/*
 * Holds an immutable pair of a value string and a hash string, with start and end anchors passed
 * to the base. The constructor checks the value first (non-empty, then pattern match) and the hash
 * second (non-empty). A bad value is therefore reported even when the hash is also bad. Equality
 * and hashing use both strings.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

sealed class NamePair : EndpointPair3
{
    static readonly Regex Base16_16 = new Regex(StringTable4.Get(-661706544));

    readonly string baseValue;
    readonly string valueHash;

    public NamePair(string value, string hash, Anchor start, Anchor end)
        : base(start, end)
    {
        if (string.IsNullOrEmpty(value))
            throw new ArgumentNullException(StringTable4.Get(-661702766), StringTable4.Get(-661702737));
        if (!Base16_16.IsMatch(value))
            throw new ArgumentException(StringTable4.Get(-661706685), StringTable4.Get(-661706710));
        baseValue = value;

        if (string.IsNullOrEmpty(hash))
            throw new ArgumentNullException(StringTable4.Get(-661706713), StringTable4.Get(-661706692));
        valueHash = hash;
    }

    public string GetName()
    {
        var self = this;
        return self.baseValue;
    }

    public string GetTag()
    {
        var self = this;
        return self.valueHash;
    }

    public override bool Equals(object? obj)
    {
        NamePair? that = default;

        if ((that = obj as NamePair) != null)
        {
            // string.Equals is ordinal and case-sensitive, so values that differ only in case are
            // unequal; the anchors take no part in the comparison.
            return baseValue.Equals(that.baseValue) && valueHash.Equals(that.valueHash);
        }

        return false;
    }

    public override int GetHashCode()
    {
        var self = this;
        // XOR of both string hashes gives equal pairs equal hash codes, which keeps hashing
        // consistent with Equals.
        int hash = self.baseValue.GetHashCode();
        return hash ^ valueHash.GetHashCode();
    }

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, StringTable4.Get(-661706509), baseValue, valueHash);
}
