internal sealed partial class ItemSequence2 : System.Collections.Generic.IEnumerable<IRankedApplicable>, System.Collections.IEnumerable, IApplicable {
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private IRankedApplicable[] items = new IRankedApplicable[56];
    public ItemSequence2() {
    }
    public System.Collections.Generic.IEnumerator<IRankedApplicable> GetEnumerator() {
        // Each call enumerates GetApplicableItems afresh.
        return GetApplicableItems().GetEnumerator();
    }
}
