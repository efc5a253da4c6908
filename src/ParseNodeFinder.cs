sealed partial class ParseNodeFinder
{
    /// <summary>
    /// Context and Options are set only by the private constructor; TargetText, SourceText and
    /// Parser have no initializer here and start as null or the default enum value.
    /// </summary>
    private AssemblyHost Context;
    private ILabeled Options;
    private string TargetText;
    private string SourceText;
    private ParseNodeFinder.ParserKind Parser;

    /// <summary>
    /// ParseResult has no initializer, so it is null until assigned.
    /// </summary>
    [ByteData((byte)2)]
    private ModelCollections ParseResult;
    /// <summary>
    /// Private, so instances can only be created from code inside ParseNodeFinder.
    /// </summary>
    private ParseNodeFinder(AssemblyHost context, ILabeled options) { Context = context; Options = options; }
    /// <summary>
    /// Each pattern is built lazily: the bound factory on the NodeSelectors singleton runs on the
    /// first Value access. Lazy's default thread-safe mode makes concurrent first accesses still
    /// build it only once, and all callers see the same Regex. Binding the delegate reads
    /// NodeSelectors.Instance during this class's static initialization, so that singleton is
    /// created first.
    /// </summary>
    private static readonly System.Lazy<System.Text.RegularExpressions.Regex> DotNetRegex = new System.Lazy<System.Text.RegularExpressions.Regex>(new System.Func<System.Text.RegularExpressions.Regex>(ParseNodeFinder.NodeSelectors.Instance.CreateDotNetRegex));

    private static readonly System.Lazy<System.Text.RegularExpressions.Regex> RuntimeRegex = new System.Lazy<System.Text.RegularExpressions.Regex>(new System.Func<System.Text.RegularExpressions.Regex>(ParseNodeFinder.NodeSelectors.Instance.CreateRuntimeRegex));

    private static readonly System.Lazy<System.Text.RegularExpressions.Regex> KitRegex = new System.Lazy<System.Text.RegularExpressions.Regex>(new System.Func<System.Text.RegularExpressions.Regex>(ParseNodeFinder.NodeSelectors.Instance.CreateKitRegex));

    private static readonly System.Lazy<System.Text.RegularExpressions.Regex> SurrogateRegex = new System.Lazy<System.Text.RegularExpressions.Regex>(new System.Func<System.Text.RegularExpressions.Regex>(ParseNodeFinder.NodeSelectors.Instance.CreateSurrogateRegex));

    /// <summary>
    /// Unlike the neighboring patterns, VersionRegex and PackageRegex are not readonly, so the Lazy
    /// holder itself can be replaced after initialization; a replacement does not affect a Regex a
    /// caller already obtained from Value.
    /// </summary>
    private static System.Lazy<System.Text.RegularExpressions.Regex> VersionRegex = new System.Lazy<System.Text.RegularExpressions.Regex>(new System.Func<System.Text.RegularExpressions.Regex>(ParseNodeFinder.NodeSelectors.Instance.CreateVersionRegex));
    /// <summary>
    /// Built eagerly during type initialization from 36 entries looked up by numeric id in
    /// StringTable4, unlike the regexes, which wait for first use; a lookup that throws therefore
    /// fails the type initialization of ParseNodeFinder.
    /// </summary>
    private static KeywordSet KnownTokens = new KeywordSet(new string[] {
        StringTable4.GetString(-662220071),
        StringTable4.GetString(-662213139),
        StringTable4.GetString(-662233258),
        StringTable4.GetString(-661954683),
        StringTable4.GetString(-662221757),
        StringTable4.GetString(-662459238),
        StringTable4.GetString(-661954670),
        StringTable4.GetString(-661954647),
        StringTable4.GetString(-661954629),
        StringTable4.GetString(-661954634),
        StringTable4.GetString(-661958591),
        StringTable4.GetString(-661958562),
        StringTable4.GetString(-662220055),
        StringTable4.GetString(-661958551),
        StringTable4.GetString(-661958556),
        StringTable4.GetString(-661958538),
        StringTable4.GetString(-661958644),
        StringTable4.GetString(-661958632),
        StringTable4.GetString(-661958613),
        StringTable4.GetString(-661958599),
        StringTable4.GetString(-661958603),
        StringTable4.GetString(-661958463),
        StringTable4.GetString(-661958436),
        StringTable4.GetString(-661958424),
        StringTable4.GetString(-661958405),
        StringTable4.GetString(-661958410),
        StringTable4.GetString(-661958522),
        StringTable4.GetString(-661958511),
        StringTable4.GetString(-661958495),
        StringTable4.GetString(-661958468),
        StringTable4.GetString(-661958328),
        StringTable4.GetString(-661958312),
        StringTable4.GetString(-661958315),
        StringTable4.GetString(-661958302),
        StringTable4.GetString(-661958275),
        StringTable4.GetString(-661958385)
    });
    private static System.Lazy<System.Text.RegularExpressions.Regex> PackageRegex = new System.Lazy<System.Text.RegularExpressions.Regex>(new System.Func<System.Text.RegularExpressions.Regex>(ParseNodeFinder.NodeSelectors.Instance.CreatePackageRegex));

    private static readonly System.Lazy<System.Text.RegularExpressions.Regex> NameRegex = new System.Lazy<System.Text.RegularExpressions.Regex>(new System.Func<System.Text.RegularExpressions.Regex>(ParseNodeFinder.NodeSelectors.Instance.CreateNameRegex));

    [System.Serializable]
    private sealed partial class NodeSelectors
    {
        /// <summary>
        /// Thirteen static node predicates, A through M, shared by every user of the class and null
        /// until assigned.
        /// </summary>
        public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsMatchingNodeA;

        public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsMatchingNodeB;

        public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsMatchingNodeC;

        public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsMatchingNodeD;

        public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsMatchingNodeE;

        public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsMatchingNodeF;

        public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsMatchingNodeG;

        public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsMatchingNodeH;

        public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsMatchingNodeI;

        public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsMatchingNodeJ;

        public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsMatchingNodeK;

        public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsMatchingNodeL;

        public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsMatchingNodeM;
        /// <summary>
        /// Single eagerly created instance; the lazy regex fields of ParseNodeFinder bind their
        /// factory methods to it.
        /// </summary>
        public static readonly ParseNodeFinder.NodeSelectors Instance = new ParseNodeFinder.NodeSelectors();
    }

    private static class ChildAccessors
    {
        /// <summary>
        /// Static delegate projecting a parse-tree node to its child nodes.
        /// </summary>
        public static System.Func<Irony.Parsing.ParseTreeNode, System.Collections.Generic.IEnumerable<Irony.Parsing.ParseTreeNode>> ChildrenSelector;
    }
}
