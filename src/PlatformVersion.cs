using Talrono.FX;
using System;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Represents a platform version that may carry an 'A' suffix.
/// </summary>
sealed class PlatformVersion : IEquatable<PlatformVersion>, IComparable<PlatformVersion>
{
    readonly ReleaseChannel _Channel;

    /// <summary>
    /// Gets an internal numeric composition of the version.
    /// </summary>
    readonly int[] _Composition;

    /// <summary>
    /// Initializes a new instance of the <see cref="PlatformVersion"/> class with a version specified with string.
    /// </summary>
    /// <param name="s">Version.</param>
    public PlatformVersion(ReadOnlySpan<char> s)
    {
        // Unlike Parse, this constructor throws FormatException on malformed text instead of
        // returning null.
        if (ParseCore(s) is not (var composition, var kind))
            throw new FormatException(Strings.String000);

        (_Composition, _Channel) = (composition, kind);
    }

    private PlatformVersion(int[] composition, ReleaseChannel kind)
    {
        _Composition = composition;
        _Channel = kind;
    }

    /// <summary>
    /// Gets the flags of the version.
    /// </summary>
    public ReleaseChannel GetFlags() => _Channel;

    /// <summary>
    /// Converts the specified <see cref="System.Version"/> to an internal composition.
    /// </summary>
    static int[] GetComposition(Version version)
    {
        // System.Version reports unset Build and Revision as -1, so the composition keeps only the
        // parts that were set. For example, 6.1 gives two elements and 6.1.2 gives three.
        if (version.Build == -1)
            return new int[] { version.Major, version.Minor };
        else if (version.Revision == -1)
            return new int[] { version.Major, version.Minor, version.Build };
        else
            return new int[] { version.Major, version.Minor, version.Build, version.Revision };
    }

    /// <summary>
    /// Gets the major version.
    /// </summary>
    public int Major() => GetCompositionComponent(0);

    /// <summary>
    /// Gets the minor version.
    /// </summary>
    public int Minor() => GetCompositionComponent(1);

    /// <summary>
    /// A -1 element stands for an empty component such as "6..1" and reads as 0 here.
    /// </summary>
    int GetCompositionComponent(int i) => Empty.Nullify(_Composition[i], -1).GetValueOrDefault();

    Version? _Version;

    /// <summary>
    /// Converts the value of this instance to the equivalent <see cref="System.Version"/> representation.
    /// </summary>
    /// <returns>An equivalent <see cref="System.Version"/>.</returns>
    public Version ToSystemVersion()
    {
        var version = _Version;
        if (version is null)
        {
            // Cached after the first call. ParseCore always yields at least two elements, so the
            // lengths 0 and 1 reached by the "< 4" arm cannot occur for parsed instances.
            version = _Version = _Composition.Length switch
            {
                2 => new Version(Major(), Minor()),
                3 => new Version(Major(), Minor(), GetCompositionComponent(2)),
                < 4 => throw new InvalidOperationException(),
                _ => new Version(Major(), Minor(), GetCompositionComponent(2), GetCompositionComponent(3))
            };
        }

        return version;
    }

    /// <summary>
    /// Converts the value of this instance to the equivalent string representation.
    /// </summary>
    /// <returns>Text string that represents the value of this instance.</returns>
    public override string ToString()
    {
        string? text = _Text;

        if (text is null)
        {
            // Built lazily and cached, because instances are immutable.
            text = _Text = ToString2();
        }

        return text;
    }

    string? _Text;

    string ToString2()
    {
        var sb = new System.Text.StringBuilder();
        foreach (var i in _Composition)
        {
            if (sb.Length > 0)
                sb.Append('.');
            // Empty components print as nothing between dots, so "6..1" round-trips.
            if (i != -1)
                sb.Append(i);
        }

        // The 'A' suffix is re-emitted in upper case, whatever case was parsed.
        if ((GetFlags() & ReleaseChannel.Archive) != 0)
            sb.Append('A');

        return sb.ToString();
    }

    /// <summary>
    /// Parses the specified string to its <see cref="PlatformVersion"/> equivalent.
    /// Returns a value indicating whether the parsing is successful.
    /// </summary>
    /// <param name="s">The string to be parsed.</param>
    /// <param name="result">The result of the parsing.</param>
    /// <returns>
    /// <see langword="true"/> if the parsing is successful; otherwise, <see langword="false"/>.
    /// </returns>
    public static bool TryParse(ReadOnlySpan<char> s, [NotNullWhen(true)] out PlatformVersion? result)
    {
        result = Parse(s);
        return result != null;
    }

    /// <summary>
    /// Parses the specified string to its <see cref="PlatformVersion"/> equivalent.
    /// </summary>
    /// <param name="s">The string to be parsed.</param>
    /// <returns>The result of the parsing or <see langword="null"/> if <paramref name="s"/> is in a wrong format.</returns>
    public static PlatformVersion? Parse(ReadOnlySpan<char> s)
    {
        if (ParseCore(s) is (var composition, var kind))
            return new(composition, kind);

        return null;
    }

    static (int[], ReleaseChannel)? ParseCore(ReadOnlySpan<char> s)
    {
        if (s.IsEmpty)
            return null;

        bool takeVersionFormatPrefix;

        // A leading 'V' or 'v' is optional and dropped. After it is removed, the text must not be
        // empty.
        var c = s[0];
        if (c == 'V' || c == 'v')
            takeVersionFormatPrefix = true;
        else
            takeVersionFormatPrefix = false;
        if (takeVersionFormatPrefix)
            s = s.Slice(1, s.Length - 1);

        if (s.IsEmpty)
            return null;

        ReleaseChannel kind = ReleaseChannel.None;

        // A trailing 'A' or 'a' marks an archive version. Both prefix and suffix are stripped, so
        // "v6.1A" parses as 6.1 with Archive.
        c = s[s.Length - 1];
        if (c == 'A' || c == 'a')
            takeVersionFormatPrefix = true;
        else
            takeVersionFormatPrefix = false;
        if (takeVersionFormatPrefix)
        {
            s = s.Slice(0, s.Length - 1);
            kind |= ReleaseChannel.Archive;
        }

        if (s.IsEmpty)
            return null;

        string[] components = s.ToString().Split('.');

        // At least two slots are allocated, so "6" becomes 6.0 with a zero minor.
        var composition = new int[Math.Max(2, components.Length)];

        // Convert components to numbers.
        for (int i = 0; i < components.Length; i++)
        {
            var component = components[i];
            if (component.Length == 0)
            {
                // An empty component, as in "6..1", is stored as -1 rather than rejected.
                composition[i] = -1;
            }
            else
            {
                // Signs are accepted by NumberStyles.Integer, but negative values are rejected so
                // -1 stays reserved for empty components. Overflowing numbers also fail.
                if (int.TryParse(component, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var res) && res >= 0)
                    composition[i] = res;
                else
                    return null;
            }
        }

        // Reduce the composition.
        int length = composition.Length;
        while (length > 2 && (composition[length - 1] == 0 || composition[length - 1] == -1))
        {
            --length;
        }

        if (length != composition.Length)
        {
            var composition2 = new int[length];
            Array.Copy(composition, composition2, length);
            composition = composition2;
        }

        return (composition, kind);
    }

    /// <summary>
    /// Checks whether the specified <see cref="object"/> is equal to the current <see cref="PlatformVersion"/>.
    /// </summary>
    /// <param name="obj">An <see cref="object"/> to compare with the current <see cref="PlatformVersion"/>.</param>
    /// <returns>
    /// <see langword="true"/> if the specified <see cref="object"/> is equal to the current <see cref="PlatformVersion"/>; otherwise, <see langword="false"/>.
    /// </returns>
    public override bool Equals(object? obj)
    {
        if (obj is PlatformVersion version)
            return Equals(version);
        return false;
    }

    /// <summary>
    /// Returns a value that indicates whether the current <see cref="PlatformVersion"/> is equal to the specified <see cref="PlatformVersion"/>.
    /// </summary>
    /// <param name="other">The <see cref="PlatformVersion"/> to compare for equality.</param>
    /// <returns>
    /// <see langword="true"/> if the current <see cref="PlatformVersion"/> is equal to the <paramref name="other"/>; otherwise, <see langword="false"/>.
    /// </returns>
    public bool Equals(PlatformVersion? other)
    {
        return Equals(this, other);
    }

    /// <summary>
    /// Indicates whether a specified <see cref="PlatformVersion"/> is equal to another specified <see cref="PlatformVersion"/>.
    /// </summary>
    /// <param name="x">The first object to compare.</param>
    /// <param name="y">The second object to compare.</param>
    /// <returns>
    /// <see langword="true"/> if <paramref name="x"/> and <paramref name="y"/> are equal; otherwise, <see langword="false"/>.
    /// </returns>
    public static bool operator ==(PlatformVersion? x, PlatformVersion? y)
    {
        return Equals(x, y);
    }

    /// <summary>
    /// Indicates whether specified <see cref="PlatformVersion"/> objects are not equal.
    /// </summary>
    /// <param name="x">The first object to compare.</param>
    /// <param name="y">The second object to compare.</param>
    /// <returns>
    /// <see langword="true"/> if <paramref name="x"/> and <paramref name="y"/> are not equal; otherwise, <see langword="false"/>.
    /// </returns>
    public static bool operator !=(PlatformVersion? x, PlatformVersion? y)
    {
        return !Equals(x, y);
    }

    static bool Equals(PlatformVersion? x, PlatformVersion? y)
    {
        if (ReferenceEquals(x, y))
            return true;

        if (x is null || y is null)
            return false;
        // The archive flag takes part in equality, so 6.1 and 6.1A are different values.
        if (x.GetFlags() != y.GetFlags())
            return false;

        // Compares the reduced compositions element by element, so -1 (empty) differs from 0 here
        // even though both read as 0 in comparisons.
        return ArrayEqualityComparer.Equals(x._Composition, y._Composition);
    }

    /// <summary>
    /// Returns a hash code for the current <see cref="PlatformVersion"/>.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(GetFlags().GetHashCode(), ArrayEqualityComparer.GetHashCode(_Composition));

    /// <summary>
    /// Compares the current <see cref="PlatformVersion"/> object to a <paramref name="other"/> <see cref="PlatformVersion"/> object.
    /// </summary>
    /// <param name="other">An object to compare with the current object.</param>
    /// <returns>
    /// A 32-bit signed integer that indicates the relative order
    /// of the <see cref="PlatformVersion"/> values being compared.
    /// </returns>
    public int CompareTo(PlatformVersion? other)
    {
        // A null other sorts after this instance.
        if (other is null)
            return -1;

        // Ordering goes through System.Version, where empty components count as 0. A tie is broken
        // by the flags, so 6.1 sorts before 6.1A.
        int c = ToSystemVersion().CompareTo(other.ToSystemVersion());
        if (c == 0)
            c = GetFlags().CompareTo(other.GetFlags());
        return c;
    }

    /// <summary>
    /// Defines an implicit conversion of a <see cref="System.Version"/> to its <see cref="PlatformVersion"/> equivalent.
    /// </summary>
    /// <param name="version">The <see cref="System.Version"/>.</param>
    /// <returns>An equivalent <see cref="PlatformVersion"/>.</returns>
    [return: NotNullIfNotNull("version")]
    public static implicit operator PlatformVersion?(Version? version)
    {
        if (version is null)
            return null;
        // The composition keeps all components that are set, so 6.1.0 converted here is not
        // reduced to 6.1. It will not equal the parsed "6.1".
        return new(GetComposition(version), ReleaseChannel.None);
    }

    /// <summary>
    /// Defines an implicit conversion of a <see cref="PlatformVersion"/> to its <see cref="System.Version"/> equivalent.
    /// </summary>
    /// <param name="version">The <see cref="PlatformVersion"/>.</param>
    /// <returns>An equivalent <see cref="System.Version"/>.</returns>
    [return: NotNullIfNotNull("version")]
    public static implicit operator Version?(PlatformVersion? version)
    {
        if (version is null)
            return null;
        return version.ToSystemVersion();
    }
}
