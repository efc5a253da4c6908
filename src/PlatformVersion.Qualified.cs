internal sealed partial class PlatformVersion : System.IEquatable<PlatformVersion>, System.IComparable<PlatformVersion> {
    private readonly VersionQualifier qualifier;
    /// <summary>
    /// Numeric version parts; the major/minor constructor supplies exactly two.
    /// </summary>
    private readonly int[] components;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Version version;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string text;
    public PlatformVersion(System.ReadOnlySpan<char> value) {
        System.Nullable<System.ValueTuple<int[], VersionQualifier>> parsed = TryParseCore(value);
        // TryParseCore returns null for input it cannot parse, and that becomes a FormatException,
        // so this constructor never leaves components unset.
        if (!parsed.HasValue) {
            throw new System.FormatException(StringTable2.Get(1680955561));
        }
        System.ValueTuple<int[], VersionQualifier> result = parsed.GetValueOrDefault();
        components = result.Item1;
        qualifier = result.Item2;
    }
    public PlatformVersion(int major, int minor, VersionQualifier qualifier = default) : this(new int[]{major, minor}, qualifier) {
    }
    /// <summary>
    /// The parts come from GetComponents(version), and the qualifier defaults to its default value.
    /// </summary>
    public PlatformVersion(System.Version version, VersionQualifier qualifier = default) : this(GetComponents(version), qualifier) {
    }
    private PlatformVersion(int[] components, VersionQualifier qualifier) {
        this.components = components;
        this.qualifier = qualifier;
    }
    public override string ToString() {
        return text ?? (text = FormatCore());
    }
    public override bool Equals(object obj) {
        PlatformVersion other = obj as PlatformVersion;
        // Anything that is not a PlatformVersion, null included, counts as unequal.
        return (object)other != null && Equals(other);
    }
    public bool Equals(PlatformVersion other) {
        return AreEqual(this, other);
    }
    public static bool operator ==(PlatformVersion left, PlatformVersion right) {
        return AreEqual(left, right);
    }
    public static bool operator !=(PlatformVersion left, PlatformVersion right) {
        return !AreEqual(left, right);
    }
    public override int GetHashCode() {
        // Hashes the qualifier together with the contents of components.
        return System.HashCode.Combine<int, int>(this.GetQualifier().GetHashCode(), Talrono.FX.ArrayEqualityComparer.GetHashCode<int>(components));
    }
    public int CompareTo(PlatformVersion other) {
        // A null other returns -1, so this instance sorts before null.
        if (other == null) {
            return -1;
        }
        int result = ToVersion().CompareTo(other.ToVersion());
        // Equal Version values fall back to the qualifier: for example, two 6.0 values with
        // different qualifiers are ordered by the qualifier comparison alone.
        if (result == 0) {
            result = this.GetQualifier().CompareTo(other.GetQualifier());
        }
        return result;
    }
    [return: System.Diagnostics.CodeAnalysis.NotNullIfNotNullAttribute("version")]
    public static implicit operator PlatformVersion(System.Version version) {
        // Null converts to null; any other Version is wrapped with the default qualifier.
        if ((object)version != null) {
            return new PlatformVersion(version, default);
        }
        return null;
    }
    [return: System.Diagnostics.CodeAnalysis.NotNullIfNotNullAttribute("version")]
    public static implicit operator System.Version(PlatformVersion version) {
        // Null yields null; otherwise ToVersion supplies the value.
        return version?.ToVersion();
    }
}
