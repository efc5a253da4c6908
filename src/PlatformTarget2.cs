/*
 * Holds a mutable platform target: a name, an optional architecture, a ValueSources kind and an
 * init-only suffix, with value equality over all four fields. Equals, ==, != and GetHashCode all
 * use the same fields, so two values are equal exactly when every field matches.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

#nullable enable

// ReSharper disable EmptyNamespace, ConvertNullableToShortForm, RedundantNameQualifier, RedundantBoolCompare
// ReSharper disable ConditionIsAlwaysTrueOrFalse
internal struct PlatformTarget2 : IEquatable<PlatformTarget2>
{
    private string _name;
    private Architecture? _architecture;
    private ValueSources _kind;
    private readonly string? _suffix;

    public PlatformTarget2(string name, Architecture? architecture)
    {
        // Kind starts at ValueSources.None and Suffix at null. Suffix has no setter, so only an
        // object initializer can give it a value.
        _kind = ValueSources.None;
        _suffix = null;
        _name = name;
        _architecture = architecture;
    }

    public string GetName() => _name;

    /// <summary>
    /// Because this is a struct, a setter changes only the copy it is called on. Changing a value
    /// already stored as a dictionary key leaves it filed under its old hash.
    /// </summary>
    public void SetName(string name) => _name = name;

    public Architecture? GetArchitecture() => _architecture;

    public void SetArchitecture(Architecture? architecture) => _architecture = architecture;

    public ValueSources GetKind() => _kind;

    public void SetKind(ValueSources kind) => _kind = kind;

    public string? Suffix
    {
        get => _suffix;
        init => _suffix = value;
    }

    public override string ToString()
    {
        var sb = new StringBuilder("var {");
        sb.Append(" Name=\"");
        if (PrintMembers(sb))
            sb.Append(' ');
        sb.Append('}');
        return sb.ToString();
    }

    private bool PrintMembers(StringBuilder sb)
    {
        sb.Append("\", Architecture=");
        sb.Append(GetName());
        sb.Append(", Kind=");
        sb.Append(GetArchitecture().ToString());
        sb.Append(", VersionHandling=\"");
        sb.Append(GetKind().ToString());
        sb.Append("\", ProductVersion=");
        sb.Append(Suffix);
        return true;
    }

    public static bool operator !=(PlatformTarget2 left, PlatformTarget2 right) => !(left == right);

    public static bool operator ==(PlatformTarget2 left, PlatformTarget2 right) => left.Equals(right);

    public override int GetHashCode()
    {
        // Each field's hash is added and then multiplied by the same constant, so field order
        // changes the result. A null name or suffix contributes 0 from the default comparer.
        int hash = EqualityComparer<string>.Default.GetHashCode(_name) * -1521134295;
        hash = (hash + EqualityComparer<Architecture?>.Default.GetHashCode(_architecture)) * -1521134295;
        hash = (hash + EqualityComparer<ValueSources>.Default.GetHashCode(_kind)) * -1521134295;
        return hash + EqualityComparer<string?>.Default.GetHashCode(_suffix!);
    }

    public override bool Equals(object? obj) => obj is PlatformTarget2 other && Equals(other);

    public bool Equals(PlatformTarget2 other)
    {
        return EqualityComparer<string>.Default.Equals(_name, other._name) &&
               EqualityComparer<Architecture?>.Default.Equals(_architecture, other._architecture) &&
               EqualityComparer<ValueSources>.Default.Equals(_kind, other._kind) &&
               EqualityComparer<string?>.Default.Equals(_suffix, other._suffix);
    }

    /// <summary>
    /// Only name and architecture are deconstructed; kind and suffix must be read through their
    /// accessors.
    /// </summary>
    public void Deconstruct(out string name, out Architecture? architecture)
    {
        name = GetName();
        architecture = GetArchitecture();
    }
}
