internal sealed partial class ScriptSession : System.IDisposable, ProxyRoot {
    /// <summary>
    /// Shared by all sessions; the static constructor creates it once as a WeakValueDictionary.
    /// </summary>
    internal static readonly System.Collections.IDictionary EmptyOptions;
    private string baseDirectory;
    private string scriptPath;
    private bool cacheEnabled;
    internal ExpressionNode RootScope;
    private long timestamp;
    internal PeMetadataReader Writer;
    private byte[] content;
    private System.Collections.IDictionary options;
    private bool trackDependencies;
    private System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, int>> counters;
    internal System.Collections.Generic.List<Report> Reports;
    private System.Collections.Generic.List<ExpressionNode> pendingNodes;
    private System.Collections.Generic.List<ExpressionNode> completedNodes;
    internal bool IsPublic;
    private IResolverScope resolverScope;
    internal bool IsStrict;
    private bool initialized;
    static ScriptSession() {
        EmptyOptions = new WeakValueDictionary();
    }
    private ModuleContext moduleContext = new ModuleContext();
    /// <summary>
    /// Callback names are matched with ordinal, case-sensitive comparison. This initializer and the
    /// moduleContext one run before the body of every constructor.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, ScriptSession.ProcessCallback> callbacks = new System.Collections.Generic.Dictionary<string, ScriptSession.ProcessCallback>(System.StringComparer.Ordinal);
    internal ScriptSession(byte[] content, System.Collections.IDictionary options, bool cacheEnabled, bool isStrict, bool trackDependencies, bool isPublic) {
        // A null options argument becomes an empty Hashtable, so options is never null after any
        // constructor.
        if (options == null) {
            options = new System.Collections.Hashtable();
        }
        this.options = options;
        IsStrict = isStrict;
        this.cacheEnabled = false;
        this.trackDependencies = trackDependencies;
        IsPublic = isPublic;
        // The content is cloned, so later changes to the caller's array do not reach the session;
        // a null content throws here.
        this.content = (byte[])content.Clone();
    }
    internal ScriptSession(string path, System.Collections.IDictionary options, bool cacheEnabled, bool isStrict, bool trackDependencies, bool isPublic) {
        if (options == null) {
            options = new System.Collections.Hashtable();
        }
        this.options = options;
        // A relative path resolves against the current directory, and baseDirectory becomes the
        // folder that holds the script.
        path = System.IO.Path.GetFullPath(path);
        scriptPath = path;
        baseDirectory = System.IO.Path.GetDirectoryName(path);
        IsStrict = isStrict;
        this.cacheEnabled = cacheEnabled;
        this.trackDependencies = trackDependencies;
        IsPublic = isPublic;
    }
    internal ScriptSession(System.Collections.IDictionary options, bool cacheEnabled, bool isStrict, bool trackDependencies, bool isPublic) {
        if (options == null) {
            options = new System.Collections.Hashtable();
        }
        this.options = options;
        // With no script path or content, the base directory is the current directory at
        // construction time.
        baseDirectory = System.IO.Directory.GetCurrentDirectory();
        IsStrict = isStrict;
        this.cacheEnabled = cacheEnabled;
        this.trackDependencies = trackDependencies;
        IsPublic = isPublic;
    }
    public void Dispose() {
        if (Writer != null) {
            Writer.Dispose();
        }
        // The resolver scope is disposed and then cleared, so a second Dispose skips it.
        if (this.GetResolverScope() != null) {
            this.GetResolverScope().Dispose();
            this.SetResolverScope(null);
        }
    }
    /// <summary>
    /// Private item type that carries only a TextStyle.
    /// </summary>
    private sealed class ScopeEntry : ItemBase, IItem {
        private TextStyle style;
        public ScopeEntry() {
        }
    }
    /// <summary>
    /// Signature for the callbacks kept by name in callbacks; it takes scope, arguments, options, a
    /// node and a caller-supplied state object, and returns a node.
    /// </summary>
    private delegate ExpressionNode ProcessCallback(ExpressionNode.ExpressionScope scope, ExpressionNode.ExpressionArgs args, ExpressionNode.ExpressionOptions options, ExpressionNode node, object state);
}
