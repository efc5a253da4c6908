internal readonly partial struct ArchitectureSet : IPlatformNamer {
    /// <summary>
    /// A new dictionary built in the constructor from the source map; its keys are the
    /// architectures that SelectArchitecture chooses from.
    /// </summary>
    private readonly System.Collections.Generic.IReadOnlyDictionary<System.Runtime.InteropServices.Architecture, System.Collections.Generic.IEnumerable<string>> paths;
    /// <summary>
    /// The architecture picked from the keys of paths; it is assigned only after selection has
    /// produced a value.
    /// </summary>
    private readonly System.Runtime.InteropServices.Architecture architecture;
    public ArchitectureSet(System.Collections.Generic.IReadOnlyDictionary<System.Runtime.InteropServices.Architecture, System.Collections.Generic.IEnumerable<string>> source) {
        // Each selector delegate is created on first use and stored in SelectorCache, so later
        // constructions reuse the same delegate instances. The source is itself a dictionary, so
        // its keys are distinct and ToDictionary meets no duplicate key.
        paths = System.Linq.Enumerable.ToDictionary<System.Collections.Generic.KeyValuePair<System.Runtime.InteropServices.Architecture, System.Collections.Generic.IEnumerable<string>>, System.Runtime.InteropServices.Architecture, System.Collections.Generic.IEnumerable<string>>(source, ArchitectureSet.SelectorCache.ArchitectureSelector ?? (ArchitectureSet.SelectorCache.ArchitectureSelector = new System.Func<System.Collections.Generic.KeyValuePair<System.Runtime.InteropServices.Architecture, System.Collections.Generic.IEnumerable<string>>, System.Runtime.InteropServices.Architecture>(ArchitectureSet.SelectorCache.Instance.GetArchitecture)), ArchitectureSet.SelectorCache.ValueSelector ?? (ArchitectureSet.SelectorCache.ValueSelector = new System.Func<System.Collections.Generic.KeyValuePair<System.Runtime.InteropServices.Architecture, System.Collections.Generic.IEnumerable<string>>, System.Collections.Generic.IEnumerable<string>>(ArchitectureSet.SelectorCache.Instance.GetPaths)));
        System.Nullable<System.Runtime.InteropServices.Architecture> selected = SelectArchitecture(paths.Keys);
        // When SelectArchitecture yields no value, construction fails with DetectionException
        // rather than storing a default architecture.
        if (!selected.HasValue) {
            throw new DetectionException(StringTable2.Get(1680955765));
        }
        architecture = selected.GetValueOrDefault();
    }
    [System.Serializable]
    private sealed partial class SelectorCache {
        /// <summary>
        /// Static slots for cached delegates; each slot stays null until code first assigns it.
        /// </summary>
        public static System.Func<System.Collections.Generic.KeyValuePair<System.Runtime.InteropServices.Architecture, System.Collections.Generic.IEnumerable<string>>, System.Runtime.InteropServices.Architecture> ArchitectureSelector;
        public static System.Func<System.Collections.Generic.KeyValuePair<System.Runtime.InteropServices.Architecture, System.Collections.Generic.IEnumerable<string>>, System.Collections.Generic.IEnumerable<string>> ValueSelector;
        /// <summary>
        /// Slot for a predicate over nullable architectures; like the other slots, it starts null.
        /// </summary>
        public static System.Func<System.Nullable<System.Runtime.InteropServices.Architecture>, bool> HasValueFilter;
        /// <summary>
        /// Single shared instance whose GetArchitecture and GetPaths methods back the cached
        /// delegates.
        /// </summary>
        public static readonly ArchitectureSet.SelectorCache Instance = new ArchitectureSet.SelectorCache();
        public SelectorCache() {
        }
    }
}
