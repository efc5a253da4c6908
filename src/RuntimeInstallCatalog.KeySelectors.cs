partial class RuntimeInstallCatalog
{
    /// <summary>
    /// Holds one static delegate mapping an install key to another install key, null until
    /// assigned.
    /// </summary>
    private static class KeySelectors
    {
        [ByteData((byte)0)]
        public static System.Func<RuntimeInstallCatalog.InstallKey, RuntimeInstallCatalog.InstallKey> SelectFallback;
    }
}
