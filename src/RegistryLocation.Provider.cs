/// <summary>
/// Registry location given by a hive, a view and a key path, together with an architecture
/// resolver.
/// </summary>
internal sealed class RegistryLocation : IRegistryProvider, IRegistrySource {
    private IArchitectureResolver resolver;
    private Microsoft.Win32.RegistryHive hive;
    private Microsoft.Win32.RegistryView view;
    private string keyPath;
    public RegistryLocation(IArchitectureResolver resolver, Microsoft.Win32.RegistryHive hive, Microsoft.Win32.RegistryView view, string keyPath) {
        this.resolver = resolver;
        this.hive = hive;
        this.view = view;
        // Stores all four arguments as given, with no checks.
        this.keyPath = keyPath;
    }
}
