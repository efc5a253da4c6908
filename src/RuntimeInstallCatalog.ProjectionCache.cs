partial class RuntimeInstallCatalog
{
    /// <summary>
    /// Static delegates over groups of install keys keyed by an install key: one maps a group to a
    /// PlatformVersion, the other to an int; Instance is one eagerly created object.
    /// </summary>
    [System.Serializable]
    private sealed class ProjectionCache
    {
        [ByteData((byte)0)]
        public static System.Func<System.Linq.IGrouping<RuntimeInstallCatalog.InstallKey, RuntimeInstallCatalog.InstallKey>, PlatformVersion> GroupSource;

        [ByteData((byte)0)]
        public static System.Func<System.Linq.IGrouping<RuntimeInstallCatalog.InstallKey, RuntimeInstallCatalog.InstallKey>, int> GroupCount;

        [ByteData((byte)0)]
        public static readonly RuntimeInstallCatalog.ProjectionCache Instance = new RuntimeInstallCatalog.ProjectionCache();
    }
}
