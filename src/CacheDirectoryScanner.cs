internal sealed partial class CacheDirectoryScanner : NativeObjectBase {
    /// <summary>
    /// Stays null until the first query. After that it maps each name to every binding from
    /// AllBindings that shares that name, so a query looks up only one bucket instead of scanning
    /// all bindings.
    /// </summary>
    private System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<AssemblyIdentity>> lookupCache;
    public CacheDirectoryScanner() {
    }
    /// <summary>
    /// Builds lookupCache only once. Later calls see a non-null field and do nothing. The bindings
    /// are grouped by GetName, and each group becomes one dictionary entry through GetKey and
    /// GetElements.
    /// </summary>
    private void EnsureLookup() {
        if (lookupCache == null) {
            System.Collections.Generic.IEnumerable<AssemblyIdentity> bindings = AllBindings();
            // Each of the three delegates is created on first use and stored in a GroupingCache
            // static field. Later builds reuse it through the ?? assignment instead of allocating
            // a new delegate.
            lookupCache = System.Linq.Enumerable.ToDictionary<System.Linq.IGrouping<string, AssemblyIdentity>, string, System.Collections.Generic.IEnumerable<AssemblyIdentity>>(System.Linq.Enumerable.GroupBy<AssemblyIdentity, string>(bindings, CacheDirectoryScanner.GroupingCache.Selector ?? (CacheDirectoryScanner.GroupingCache.Selector = new System.Func<AssemblyIdentity, string>(CacheDirectoryScanner.GroupingCache.Instance.GetName))), CacheDirectoryScanner.GroupingCache.KeySelector ?? (CacheDirectoryScanner.GroupingCache.KeySelector = new System.Func<System.Linq.IGrouping<string, AssemblyIdentity>, string>(CacheDirectoryScanner.GroupingCache.Instance.GetKey)), CacheDirectoryScanner.GroupingCache.ElementSelector ?? (CacheDirectoryScanner.GroupingCache.ElementSelector = new System.Func<System.Linq.IGrouping<string, AssemblyIdentity>, System.Collections.Generic.IEnumerable<AssemblyIdentity>>(CacheDirectoryScanner.GroupingCache.Instance.GetElements)));
        }
    }
    /// <summary>
    /// Looks up candidates whose name equals the key's name, then filters them with
    /// context.Matches. A name with no bucket gives an empty array, never null.
    /// </summary>
    public System.Collections.Generic.IEnumerable<AssemblyIdentity> EnumerateAssemblyNames(AssemblyKey key) {
        // The context object holds the key so that the filter delegate passed to Where can read it
        // after this method returns.
        CacheDirectoryScanner.QueryContext context = new CacheDirectoryScanner.QueryContext();
        context.Source = key;
        // Both argument checks run before EnsureLookup, so a bad key never starts the build of the
        // lookup.
        if (context.Source == null) {
            throw new System.ArgumentNullException(StringTable2.Get(1680927294));
        }
        if (context.Source.GetName() == null) {
            throw new System.ArgumentException(StringTable2.Get(1680927267));
        }
        this.EnsureLookup();
        System.Collections.Generic.IEnumerable<AssemblyIdentity> candidates;
        if (lookupCache.TryGetValue(context.Source.GetName(), out candidates)) {
            // Where is deferred, so Matches runs only as the caller enumerates the result.
            return System.Linq.Enumerable.Where<AssemblyIdentity>(candidates, new System.Func<AssemblyIdentity, bool>(context.Matches));
        }
        return System.Array.Empty<AssemblyIdentity>();
    }
    /// <summary>
    /// Each part of the key is optional: a null version, culture or token on the key accepts any
    /// value. For culture, an empty string or one fixed table string means neutral, so only an
    /// identity with a null Culture passes. For example, key culture "" and identity culture null
    /// match, while identity culture "x" fails. Any other culture is compared case-insensitively.
    /// </summary>
    private static bool MatchesQuery(AssemblyKey key, AssemblyIdentity identity) {
        if (key.GetVersion() != null && !key.GetVersion().Matches((Owner)identity.GetVersion())) {
            return false;
        }
        if (key.GetCulture() != null) {
            if (string.IsNullOrEmpty(key.GetCulture()) || string.Equals(key.GetCulture(), StringTable2.Get(1680927466), System.StringComparison.OrdinalIgnoreCase)) {
                if (identity.Culture != null) {
                    return false;
                }
            } else if (!string.Equals(key.GetCulture(), identity.Culture, System.StringComparison.OrdinalIgnoreCase)) {
                return false;
            }
        }
        if (key.GetPublicKeyToken() != null && !Talrono.FX.ArrayEqualityComparer.Equals<byte>(key.GetPublicKeyToken(), identity.PublicKeyToken)) {
            return false;
        }
        return true;
    }
    private static System.Collections.Generic.IEnumerable<string> EmptyNameSequence() {
        return new CacheDirectoryScanner.NameIterator(-2);
    }
    private static System.Collections.Generic.IEnumerable<AssemblyIdentity> AllBindings() {
        return new CacheDirectoryScanner.BindingIterator(-2);
    }
    private sealed partial class QueryContext {
        /// <summary>
        /// The key being matched.
        /// </summary>
        public AssemblyKey Source;
        public QueryContext() {
        }
    }
    [System.Serializable]
    private sealed partial class GroupingCache {
        public static System.Func<AssemblyIdentity, string> Selector;
        public static System.Func<System.Linq.IGrouping<string, AssemblyIdentity>, string> KeySelector;
        public static System.Func<System.Linq.IGrouping<string, AssemblyIdentity>, System.Collections.Generic.IEnumerable<AssemblyIdentity>> ElementSelector;
        /// <summary>
        /// The shared object whose instance methods GetName, GetKey and GetElements the cached
        /// delegates are bound to.
        /// </summary>
        public static readonly CacheDirectoryScanner.GroupingCache Instance = new CacheDirectoryScanner.GroupingCache();
        public GroupingCache() {
        }
    }
}
