internal sealed partial class VisualStudioInstallation : InstallationBase {
    /// <summary>
    /// Left null by the constructor; the debugger attribute hides it from variable windows.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Nullable<bool> isComplete;
    /// <summary>
    /// Readonly, so the setup instance passed to the constructor stays fixed for this object's
    /// lifetime.
    /// </summary>
    private readonly Microsoft.VisualStudio.Setup.Configuration.ISetupInstance2 instance;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ProductInfo productInfo;
    /// <summary>
    /// Availability is judged through an adapter over the setup instance.
    /// </summary>
    public VisualStudioInstallation(Microsoft.VisualStudio.Setup.Configuration.ISetupInstance2 instance, System.Version version) : base(version) {
        this.instance = instance;
        // Runs once, during construction, after the instance field has been assigned.
        SetAvailability(new VsInstanceAdapter(instance));
    }
}
