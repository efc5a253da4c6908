partial class RuntimeInstallCatalog
{
    /// <summary>
    /// Install categories stored as int, with explicit values 0 through 2.
    /// </summary>
    private enum InstallKind : int
    {
        Sdk = 0,
        Kit = 1,
        Surrogate = 2
    }
}
