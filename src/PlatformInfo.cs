internal sealed partial class PlatformInfo : FrameworkInstall {
    /// <summary>
    /// The platform version; frameworkVersion goes to the base class instead.
    /// </summary>
    private readonly System.Version version;
    private readonly SupportedArchitectures architectures;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private Talrono.FX.Threading.EvaluateOnce<object> details;
    public PlatformInfo(System.Version version, System.Version frameworkVersion, System.Collections.Generic.IReadOnlyDictionary<System.Nullable<System.Runtime.InteropServices.Architecture>, string> paths) : base(frameworkVersion) {
        this.version = version;
        // Supported architectures are built from paths keyed by nullable architecture.
        architectures = new SupportedArchitectures(paths);
        // Only wraps EvaluateDetails in an EvaluateOnce holder; the constructor does not call
        // EvaluateDetails.
        details = new Talrono.FX.Threading.EvaluateOnce<object>(new System.Func<object>(EvaluateDetails));
    }
}
