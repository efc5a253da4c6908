using System;

/// <summary>
/// Composite dictionary key; field order in the constructor is path, prefix, context, which differs
/// from the declaration order.
/// </summary>
readonly struct LookupKey : IEquatable<LookupKey>
{
    public readonly ScopeKind scope;
    public readonly string path;
    public readonly string context;
    public readonly string prefix;
    public readonly AccessMode mode;

    public LookupKey(ScopeKind scope, string path, string prefix, string context, AccessMode mode)
    {
        this.scope = scope;
        this.path = path;
        this.prefix = prefix;
        this.context = context;
        this.mode = mode;
    }

    public override bool Equals(object obj)
    {
        if (obj is LookupKey nameKey)
            return Equals(nameKey);
        else
            return false;
    }

    public bool Equals(LookupKey other)
    {
        if (this.scope != other.scope)
            return false;
        if (this.path != other.path)
            return false;
        if (context != other.context)
            return false;
        if (prefix != other.prefix)
            return false;
        return mode == other.mode;
    }

    /// <summary>
    /// HashCode here comes from the Microsoft.Bcl.HashCode package; null strings hash without
    /// throwing.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(this.scope, this.path, context, prefix, mode);

    public static bool operator ==(LookupKey a, LookupKey b) => a.Equals(b);
    public static bool operator !=(LookupKey a, LookupKey b) => !(a == b);
}
