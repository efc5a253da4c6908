/*
 * A mutable value describing an installation found during a search: its name, an optional
 * architecture, the sources that reported it, and a description. Equality and hashing use all four
 * fields, so the same name reported by different sources or with different descriptions compares
 * unequal. ToString writes a type header followed by the members inside braces.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

struct SdkInstallation : IEquatable<SdkInstallation>
{
    string m_Name;

    Architecture? m_Architecture;

    SearchSources m_Sources;

    String m_Description;

    /// <summary>
    /// Sources start as None and the description as null, and are set later through the setters.
    /// </summary>
    public SdkInstallation(string name, Architecture? architecture)
    {
        m_Sources = SearchSources.None;
        m_Description = null;
        m_Name = name;
        m_Architecture = architecture;
    }

    public string GetName() => m_Name;
    /// <summary>
    /// Being a struct, a setter changes only the copy it is called on; calling it on a value read
    /// out of a collection leaves the stored element unchanged.
    /// </summary>
    public void SetName(string name) => m_Name = name;

    public Architecture? GetArchitecture() => m_Architecture;
    public void SetArchitecture(Architecture? architecture) => m_Architecture = architecture;

    public SearchSources GetSources() => m_Sources;
    public void SetSources(SearchSources sources) => m_Sources = sources;

    public String Description
    {
        get => m_Description;
        set => m_Description = value;
    }

    public override String ToString()
    {
        var builder = new StringBuilder(ResourceStrings.Get(-939558313));
        builder.Append(ResourceStrings.Get(-939558322));

        // PrintMembers always returns true, so a space always comes before the closing brace.
        if (PrintMembers(builder))
            builder.Append(' ');

        builder.Append('}');
        return builder.ToString();
    }

    Boolean PrintMembers(StringBuilder builder)
    {
        builder.Append(ResourceStrings.Get(-939558284));
        builder.Append(GetName());

        builder.Append(ResourceStrings.Get(-939558294));
        // A null architecture appends an empty string, because Nullable ToString returns "" when
        // there is no value.
        builder.Append(GetArchitecture().ToString());

        builder.Append(ResourceStrings.Get(-939558270));
        builder.Append(GetSources().ToString());

        builder.Append(ResourceStrings.Get(-939558212));
        builder.Append(Description);

        return true;
    }

    public static Boolean operator !=(SdkInstallation left, SdkInstallation right) => !(left == right);

    public static Boolean operator ==(SdkInstallation left, SdkInstallation right) => left.Equals(right);

    public override Int32 GetHashCode()
    {
        // Each field's hash is folded in by multiplying the running value by -1521134295, in field
        // order; a null string field hashes to 0 through EqualityComparer Default.
        return ((EqualityComparer<string>.Default.GetHashCode(m_Name) * -1521134295
            + EqualityComparer<Architecture?>.Default.GetHashCode(m_Architecture)) * -1521134295
            + EqualityComparer<SearchSources>.Default.GetHashCode(m_Sources)) * -1521134295
            + EqualityComparer<string>.Default.GetHashCode(m_Description);
    }

    /// <summary>
    /// Null, or a boxed value of any other type, is unequal.
    /// </summary>
    public override Boolean Equals(object obj) => obj is SdkInstallation && Equals((SdkInstallation)obj);

    public Boolean Equals(SdkInstallation other) =>
        EqualityComparer<string>.Default.Equals(m_Name, other.m_Name) &&
        EqualityComparer<Architecture?>.Default.Equals(m_Architecture, other.m_Architecture) &&
        EqualityComparer<SearchSources>.Default.Equals(m_Sources, other.m_Sources) &&
        EqualityComparer<string>.Default.Equals(m_Description, other.m_Description);

    /// <summary>
    /// Only name and architecture are deconstructed, so a pattern like (name, arch) = installation
    /// ignores sources and description.
    /// </summary>
    public void Deconstruct(out string name, out Architecture? architecture)
    {
        name = GetName();
        architecture = GetArchitecture();
    }
}
