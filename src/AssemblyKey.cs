internal sealed partial class AssemblyKey : System.IEquatable<AssemblyKey> {
    private readonly string name;
    private readonly Owner owner;
    /// <summary>
    /// Compared with EqualityComparer&lt;byte[]&gt;.Default, which compares array references, so
    /// two keys whose key bytes match but sit in separate arrays are not equal.
    /// </summary>
    private readonly byte[] publicKey;
    private readonly string location;
    public AssemblyKey(string name, Owner owner, byte[] publicKey, string location) {
        this.name = name;
        this.owner = owner;
        this.publicKey = publicKey;
        this.location = location;
    }
    /// <summary>
    /// Copy constructor; the copy shares the same publicKey array reference rather than a duplicate
    /// of its bytes.
    /// </summary>
    private AssemblyKey(AssemblyKey original) {
        name = original.name;
        owner = original.owner;
        publicKey = original.publicKey;
        location = original.location;
    }
    public override string ToString() {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable2.Get(1680926149));
        builder.Append(StringTable2.Get(1680907615));
        // PrintMembers reports whether it wrote anything; only then is a space added before the
        // closing brace.
        if (PrintMembers(builder)) {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }
    public static bool operator !=(AssemblyKey left, AssemblyKey right) {
        return !(left == right);
    }
    public static bool operator ==(AssemblyKey left, AssemblyKey right) {
        // True for the same reference, which includes both sides being null; a null left with a
        // non-null right gives false without calling Equals.
        return (object)left == (object)right || (object)left != null && left.Equals(right);
    }
    public override int GetHashCode() {
        // Folds the contract type and all four fields in order, multiplying by -1521134295 at each
        // step; overflow wraps in the default unchecked context. Keys that are equal under Equals
        // get equal hashes.
        return (((System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(EqualityContract) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(name)) * -1521134295 + System.Collections.Generic.EqualityComparer<Owner>.Default.GetHashCode(owner)) * -1521134295 + System.Collections.Generic.EqualityComparer<byte[]>.Default.GetHashCode(publicKey)) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(location);
    }
    public override bool Equals(object obj) {
        return Equals(obj as AssemblyKey);
    }
    public bool Equals(AssemblyKey other) {
        // EqualityContract is compared first, so instances whose contracts differ are never equal
        // even when all four fields match.
        return (object)this == (object)other || (object)other != null && EqualityContract == other.EqualityContract && System.Collections.Generic.EqualityComparer<string>.Default.Equals(name, other.name) && System.Collections.Generic.EqualityComparer<Owner>.Default.Equals(owner, other.owner) && System.Collections.Generic.EqualityComparer<byte[]>.Default.Equals(publicKey, other.publicKey) && System.Collections.Generic.EqualityComparer<string>.Default.Equals(location, other.location);
    }
}
