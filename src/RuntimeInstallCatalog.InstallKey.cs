partial class RuntimeInstallCatalog
{
    [Flag((byte)2)]
    [ByteData((byte)0)]
    private sealed partial class InstallKey : System.IEquatable<RuntimeInstallCatalog.InstallKey>
    {
        /// <summary>
        /// All fields are readonly, so a key cannot change after construction and its hash stays
        /// stable while it sits in a dictionary.
        /// </summary>
        private readonly RuntimeInstallCatalog.InstallKind Kind;

        [ByteData((byte)1)]
        private readonly PlatformVersion Platform;

        [ByteData((byte)1)]
        private readonly string Name;

        private readonly string Location;

        private readonly PlatformVersion Origin;

        private readonly System.Runtime.InteropServices.Architecture Architecture;

        private readonly string InstallPath;

        private readonly NumberFlags Flags;

        private readonly Microsoft.Win32.RegistryHive Hive;

        private readonly Microsoft.Win32.RegistryView View;

        private readonly string Suffix;

        private readonly RuntimeInstallCatalog.InstallKey Parent;

        /// <summary>
        /// Sets only five fields; Architecture, InstallPath, Flags, Hive, View, Suffix and Parent
        /// keep their default values (null or zero) and take part in equality with those defaults.
        /// </summary>
        public InstallKey(RuntimeInstallCatalog.InstallKind kind, PlatformVersion platform, string name, [ByteData((byte)2)] string location, [ByteData((byte)2)] PlatformVersion origin) { Kind = kind; Platform = platform; Name = name; Location = location; Origin = origin; }

        /// <summary>
        /// Copies every field, with Parent copied as the same reference, so the result equals the
        /// original under Equals and hashes the same.
        /// </summary>
        private InstallKey([ByteData((byte)1)] RuntimeInstallCatalog.InstallKey original)
        {
            Kind = original.Kind; Platform = original.Platform; Name = original.Name; Location = original.Location; Origin = original.Origin; Architecture = original.Architecture; InstallPath = original.InstallPath; Flags = original.Flags; Hive = original.Hive; View = original.View; Suffix = original.Suffix; Parent = original.Parent;
        }

        /// <summary>
        /// Starts from a StringTable4 prefix and separator, then PrintMembers appends member text;
        /// only when it reports true is a space added before the closing brace, so the members are
        /// set off from the brace.
        /// </summary>
        [Flag((byte)1)]
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable4.GetString(-661658168));
            builder.Append(StringTable4.GetString(-662413970));
            if (this.PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }

        public static bool operator !=(RuntimeInstallCatalog.InstallKey left, RuntimeInstallCatalog.InstallKey right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Reference-equal operands, including two nulls, are equal; a null left with a non-null
        /// right is unequal; otherwise Equals decides, and it treats a null right as unequal.
        /// </summary>
        public static bool operator ==(RuntimeInstallCatalog.InstallKey left, RuntimeInstallCatalog.InstallKey right)
        {
            if ((object)left == (object)right)
                return true;
            if ((object)left == null)
                return false;
            return left.Equals(right);
        }

        /// <summary>
        /// Combines EqualityContract and the twelve fields that Equals compares, in the same order,
        /// with the multiplier -1521134295, in int arithmetic that wraps on overflow under the
        /// default unchecked context. Null fields hash to 0, and Parent hashes recursively. If
        /// every field hashed to 0, the result would be hash(EqualityContract) times the multiplier
        /// to the twelfth power, wrapped to 32 bits.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(this.EqualityContract) * -1521134295;
            hash = (hash + System.Collections.Generic.EqualityComparer<RuntimeInstallCatalog.InstallKind>.Default.GetHashCode(Kind)) * -1521134295;
            return ((((((((((hash + System.Collections.Generic.EqualityComparer<PlatformVersion>.Default.GetHashCode(Platform)) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Name)) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Location)) * -1521134295 + System.Collections.Generic.EqualityComparer<PlatformVersion>.Default.GetHashCode(Origin)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Runtime.InteropServices.Architecture>.Default.GetHashCode(Architecture)) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(InstallPath)) * -1521134295 + System.Collections.Generic.EqualityComparer<NumberFlags>.Default.GetHashCode(Flags)) * -1521134295 + System.Collections.Generic.EqualityComparer<Microsoft.Win32.RegistryHive>.Default.GetHashCode(Hive)) * -1521134295 + System.Collections.Generic.EqualityComparer<Microsoft.Win32.RegistryView>.Default.GetHashCode(View)) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Suffix)) * -1521134295 + System.Collections.Generic.EqualityComparer<RuntimeInstallCatalog.InstallKey>.Default.GetHashCode(Parent);
        }

        /// <summary>
        /// A non-InstallKey argument becomes null through the as cast and so compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as RuntimeInstallCatalog.InstallKey);
        }

        /// <summary>
        /// After the reference and null shortcuts, EqualityContract must match, then each field in
        /// turn; strings compare ordinally and case-sensitively, and Parent is compared through
        /// this same method, so equality walks the whole parent chain.
        /// </summary>
        public bool Equals(RuntimeInstallCatalog.InstallKey other)
        {
            if ((object)this == (object)other)
                return true;
            if ((object)other == null)
                return false;
            return this.EqualityContract == other.EqualityContract && System.Collections.Generic.EqualityComparer<RuntimeInstallCatalog.InstallKind>.Default.Equals(Kind, other.Kind) && System.Collections.Generic.EqualityComparer<PlatformVersion>.Default.Equals(Platform, other.Platform) && System.Collections.Generic.EqualityComparer<string>.Default.Equals(Name, other.Name) && System.Collections.Generic.EqualityComparer<string>.Default.Equals(Location, other.Location) && System.Collections.Generic.EqualityComparer<PlatformVersion>.Default.Equals(Origin, other.Origin) && System.Collections.Generic.EqualityComparer<System.Runtime.InteropServices.Architecture>.Default.Equals(Architecture, other.Architecture) && System.Collections.Generic.EqualityComparer<string>.Default.Equals(InstallPath, other.InstallPath) && System.Collections.Generic.EqualityComparer<NumberFlags>.Default.Equals(Flags, other.Flags) && System.Collections.Generic.EqualityComparer<Microsoft.Win32.RegistryHive>.Default.Equals(Hive, other.Hive) && System.Collections.Generic.EqualityComparer<Microsoft.Win32.RegistryView>.Default.Equals(View, other.View) && System.Collections.Generic.EqualityComparer<string>.Default.Equals(Suffix, other.Suffix)
                && System.Collections.Generic.EqualityComparer<RuntimeInstallCatalog.InstallKey>.Default.Equals(Parent, other.Parent);
        }

        /// <summary>
        /// Looser than Equals: two keys match when their GetIdentity() results are equal by == and
        /// their Monikers are equal, without the field-by-field check; null equals only null.
        /// </summary>
        [Flag((byte)0)]
        internal sealed class InstallKeyComparer : System.Collections.Generic.IEqualityComparer<RuntimeInstallCatalog.InstallKey>
        {
            [Flag((byte)2)]
            public bool Equals(RuntimeInstallCatalog.InstallKey x, RuntimeInstallCatalog.InstallKey y)
            {
                if ((object)x == (object)y)
                    return true;
                if ((object)x == null)
                    return false;
                return (object)y != null && x.GetIdentity() == y.GetIdentity() && x.Moniker.Equals(y.Moniker);
            }

            /// <summary>
            /// Combines hashes of the same two parts Equals compares; System.HashCode is seeded per
            /// process, so the value differs between runs and must not be persisted. A null key
            /// throws NullReferenceException.
            /// </summary>
            [Flag((byte)1)]
            public int GetHashCode(RuntimeInstallCatalog.InstallKey key) { return System.HashCode.Combine<int, int>(key.GetIdentity().GetHashCode(), key.Moniker.GetHashCode()); }
        }
    }
}
