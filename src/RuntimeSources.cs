/// <summary>
/// Checks entry through ThrowIfNull, then wraps it in a new RuntimeInstaller.
/// </summary>
static class RuntimeSources
{
    public static IInstallOptions Create(IRuntimeEntry entry)
    {
        Talrono.FX.ExceptionPolyfills.ThrowIfNull(entry, TextTable.jt(1291589011));

        return new RuntimeInstaller(entry);
    }
}
