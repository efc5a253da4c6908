/// <summary>
/// Abstract SDK installation that resolves paths per architecture; subclasses supply Id and
/// ResolveFor, and the base keeps the version and product.
/// </summary>
internal abstract class SdkInstallation : IArchitectureResolver {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string id;
    private readonly System.Version version;
    private readonly ProjectInfo product;
    private readonly FractionMode fractionMode;
    private readonly IArchitectureResolver parent;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Deferred<IRegistrySource> registrySources;
    [System.Runtime.CompilerServices.SpecialName]
    public abstract string Id();
    public abstract string ResolveFor(string path, System.Nullable<System.Runtime.InteropServices.Architecture> architecture);
    public SdkInstallation(System.Version version, string productName, System.Version productVersion) {
        this.version = version;
        // The product name and version are kept together as one NamedVersion.
        product = new NamedVersion(productName, productVersion);
    }
}
