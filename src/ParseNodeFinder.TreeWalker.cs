partial class ParseNodeFinder
{
    /// <summary>
    /// Each walker has its own item group and initialization flag, while syncRoot is static and
    /// created once, so every TreeWalker shares the same syncRoot object.
    /// </summary>
    private sealed class TreeWalker
    {
        private ItemGroup3 items;

        private bool IsInitialized;
        private static object syncRoot = new object();

        [System.Serializable]
        internal sealed class NodeFilterCache
        {
            /// <summary>
            /// Seven static node predicates, one per node category; being static, they are shared
            /// by every caller, and Instance is a single eagerly created object of this class.
            /// </summary>
            public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsLeafNode;

            public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsBranchNode;

            public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsKeywordNode;

            public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsOperatorNode;

            public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsIdentifierNode;

            public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsLiteralNode;

            public static System.Func<Irony.Parsing.ParseTreeNode, bool> IsTerminalNode;

            public static readonly ParseNodeFinder.TreeWalker.NodeFilterCache Instance = new ParseNodeFinder.TreeWalker.NodeFilterCache();
        }

        internal static class ChildProjectorCache
        {
            /// <summary>
            /// Static delegate from a parse-tree node to a sequence of child nodes, null until
            /// assigned.
            /// </summary>
            public static System.Func<Irony.Parsing.ParseTreeNode, System.Collections.Generic.IEnumerable<Irony.Parsing.ParseTreeNode>> ChildrenProjector;
        }
    }
}
