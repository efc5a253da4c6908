partial class RuntimeInstallCatalog
{
    [ByteData((byte)0)]
    private sealed class InstallIndex
    {
        /// <summary>
        /// Keyed with the default comparer, so lookups use InstallKey.Equals and GetHashCode over
        /// every field and the parent chain, not the looser InstallKeyComparer; two keys that
        /// differ only in Suffix or Parent are separate entries.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<RuntimeInstallCatalog.InstallKey, TargetBase> targets = new System.Collections.Generic.Dictionary<RuntimeInstallCatalog.InstallKey, TargetBase>();

        public InstallIndex() { }

        /// <summary>
        /// Static delegates that project install keys to a platform version, test that version, map
        /// a key to another key, test a key, project to NumberFlags with a two-argument merge of
        /// flags, and project to a string; Instance is one eagerly created object.
        /// </summary>
        [System.Serializable]
        internal sealed class LambdaCache
        {
            [ByteData((byte)0)]
            public static System.Func<RuntimeInstallCatalog.InstallKey, PlatformVersion> SelectSource;

            [ByteData((byte)0)]
            public static System.Func<PlatformVersion, bool> IsValidSource;

            [ByteData((byte)0)]
            public static System.Func<RuntimeInstallCatalog.InstallKey, RuntimeInstallCatalog.InstallKey> SelectKey;

            [ByteData((byte)0)]
            public static System.Func<RuntimeInstallCatalog.InstallKey, bool> IsKeyValid;

            [ByteData((byte)0)]
            public static System.Func<RuntimeInstallCatalog.InstallKey, NumberFlags> SelectRelease;

            [ByteData((byte)0)]
            public static System.Func<NumberFlags, NumberFlags, NumberFlags> CombineReleases;

            [ByteData((byte)0)]
            public static System.Func<RuntimeInstallCatalog.InstallKey, bool> IsFallbackKey;

            [ByteData((byte)0)]
            public static System.Func<RuntimeInstallCatalog.InstallKey, string> SelectName;

            [ByteData((byte)0)]
            public static readonly RuntimeInstallCatalog.InstallIndex.LambdaCache Instance = new RuntimeInstallCatalog.InstallIndex.LambdaCache();
        }
    }
}
