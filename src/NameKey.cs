/*
 * Descriptor key that adds an optional assembly path to the base descriptor, so equality and
 * hashing cover both the base fields and the path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

sealed class NameKey : NamedDescriptor, IEquatable<NameKey>
{
    string? m_AssemblyPath;

    [SetsRequiredMembers]
    NameKey(NameKey other)
        : base(other)
    {
        // Copying the path keeps a copy from GetDescriptorType equal to its source.
        m_AssemblyPath = other.m_AssemblyPath;
    }

    protected override Type TargetType => typeof(NameKey);

    public string? GetName()
    {
        return m_AssemblyPath;
    }

    public void SetName(string? a)
    {
        m_AssemblyPath = a;
    }

    public override string ToString()
    {
        return base.ToString();
    }

    protected override bool AppendDetails(StringBuilder a)
    {
        return false;
    }

    public static bool operator !=(NameKey? a, NameKey? b)
    {
        return !(a == b);
    }

    public static bool operator ==(NameKey? a, NameKey? b)
    {
        // Reference equality also covers both sides being null; after that, a null left side with
        // a non-null right is unequal.
        if ((object?)a == (object?)b)
            return true;

        if (a is null)
            return false;

        return a.Equals(b);
    }

    public override int GetHashCode()
    {
        // Mixes the base hash with the path hash through a multiplier; a null path hashes through
        // the default comparer.
        return base.GetHashCode() * -1521134295 + EqualityComparer<string?>.Default.GetHashCode(m_AssemblyPath);
    }

    public override bool Equals(object? a)
    {
        return Equals(a as NameKey);
    }

    public sealed override bool Equals(NamedDescriptor? a)
    {
        // Routes through Equals(object), so a descriptor that is not a NameKey compares unequal.
        return Equals((object?)a);
    }

    public bool Equals(NameKey? a)
    {
        if ((object)this == (object?)a)
            return true;

        if (!base.Equals((NamedDescriptor?)a))
            return false;

        // The argument is dereferenced only after the base comparison has passed.
        return EqualityComparer<string?>.Default.Equals(m_AssemblyPath, a!.m_AssemblyPath);
    }

    public override NamedDescriptor GetDescriptorType()
    {
        return new NameKey(this);
    }
}
