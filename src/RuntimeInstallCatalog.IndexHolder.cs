partial class RuntimeInstallCatalog
{
    /// <summary>
    /// Holds one InstallIndex reference in a public mutable field, null until assigned.
    /// </summary>
    private sealed class IndexHolder
    {
        [ByteData((byte)0)]
        public RuntimeInstallCatalog.InstallIndex Index;
    }
}
