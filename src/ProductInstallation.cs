internal abstract partial class ProductInstallation : InstallationBase {
    private readonly string productId;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ProductInfo productInfo;
    private readonly string productPath;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Nullable<bool> isComplete;
    /// <summary>
    /// The version goes to the base class, and the product id and path are kept here.
    /// </summary>
    public ProductInstallation(string productId, string productPath, System.Version version) : base(version) {
        this.productId = productId;
        this.productPath = productPath;
    }
}
