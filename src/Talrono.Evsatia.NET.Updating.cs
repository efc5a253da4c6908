/*
 * Builds a lazily initialised catalog of resource descriptors, indexed by assembly, by Name and by
 * Path, and answers lookups against it. The first lookup runs EnsureInitialized under _sync, which
 * snapshots the allowed assemblies and passes several assembly sources through RegisterAssembly.
 * RegisterAssembly reads each assembly's entries, either a fixed list for built-in assemblies or
 * filtered attribute-derived ones, and IndexEntries adds them to the name and path indexes.
 * ResolveAssemblies memoises its results per name, and RegisterAssembly clears that memo whenever
 * it indexes a new assembly. FindEntry, CreateEntry and ResolveTypeName answer from fixed string
 * tables, depending on the mode reported by ModeProvider.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Markup;
using Talrono.FX;

[Export]
sealed partial class ComponentCatalog
{
    /// <summary>
    /// Assemblies that IsAllowed rejects unless the mode is Unrestricted; membership is tested with
    /// NameComparer.Loose, not the Simple comparer used for BuiltInAssemblies.
    /// </summary>
    private readonly static HashSet<AssemblyInfo> ExcludedAssemblies = new(NameComparer.Loose())
    {
        new AssemblyIdentity5(StringTable4.airm(-662451346)),
        new AssemblyIdentity5(StringTable4.airm(-662457626)),
        new AssemblyIdentity5(StringTable4.airm(-662409774)),
        new AssemblyIdentity5(StringTable4.airm(-662225758)),
        new AssemblyIdentity5(StringTable4.airm(-661980992)),
        new AssemblyIdentity5(StringTable4.airm(-662228380)),
        new AssemblyIdentity5(StringTable4.airm(-662225432)),
        new AssemblyIdentity5(StringTable4.airm(-662085467)),
        new AssemblyIdentity5(StringTable4.airm(-662085271)),
        new AssemblyIdentity5(StringTable4.airm(-662227553)),
        new AssemblyIdentity5(StringTable4.airm(-662225162)),
        new AssemblyIdentity5(StringTable4.airm(-662225044)),
        new AssemblyIdentity5(StringTable4.airm(-662228819)),
        new AssemblyIdentity5(StringTable4.airm(-662227492)),
        new AssemblyIdentity5(StringTable4.airm(-662228214)),
        new AssemblyIdentity5(StringTable4.airm(-662228895)),
        new AssemblyIdentity5(StringTable4.airm(-662422061)),
        new AssemblyIdentity5(StringTable4.airm(-662085363)),
        new AssemblyIdentity5(StringTable4.airm(-662085175)),
    };

    /// <summary>
    /// Set as Options on every descriptor CreateEntry returns; built from the same table entry as
    /// the first member of ExcludedAssemblies.
    /// </summary>
    private readonly static AssemblyIdentity5 PrimaryAssemblyId = new(StringTable4.airm(-662451346));

    /// <summary>
    /// For these assemblies ReadEntries skips attribute reading and returns the fixed list from
    /// CreateBuiltInEntries.
    /// </summary>
    private readonly static HashSet<AssemblyInfo> BuiltInAssemblies = new(NameComparer.Simple())
    {
        new AssemblyIdentity5(StringTable4.airm(-662085133)),
        new AssemblyIdentity5(StringTable4.airm(-662085042)),
    };

    /// <summary>
    /// Null until EnsureInitialized runs; GetAssemblies relies on that call before it dereferences
    /// the field with the null-forgiving operator.
    /// </summary>
    AssemblyInfo[]? _assemblies;

    /// <summary>
    /// Memo for ResolveAssemblies, keyed by the requested name. RegisterAssembly clears it when it
    /// indexes a new assembly, so later calls recompute against the enlarged index.
    /// </summary>
    private readonly Dictionary<string, AssemblyInfo[]> _resolvedAssemblies = new(StringComparer.Ordinal);
    /// <summary>
    /// The presence of a key here is what makes RegisterAssembly skip an assembly, so any assembly
    /// that yielded a context is read only once.
    /// </summary>
    private readonly Dictionary<AssemblyInfo, List<ResourceDescriptor>> _entriesByAssembly = new(NameComparer.Generic());
    /// <summary>
    /// Filled by IndexEntries; entries with a null or empty Name are left out. One entry can sit in
    /// this index and in _entriesByPath at the same time.
    /// </summary>
    private readonly Dictionary<string, List<ResourceDescriptor>> _entriesByName = new(StringComparer.Ordinal);
    /// <summary>
    /// Filled by IndexEntries; entries with a null or empty Path are left out.
    /// </summary>
    private readonly Dictionary<string, List<ResourceDescriptor>> _entriesByPath = new(StringComparer.Ordinal);

    /// <summary>
    /// Guards initialisation, all three indexes and the memo. It is re-entered on one thread
    /// (EnsureInitialized, then RegisterAssembly, then IndexEntries), which Monitor locks allow.
    /// </summary>
    readonly object _sync = new();

    [Import]
    public required Lazy<AssemblyCatalogSource> ModeProvider
    {
        get;
        init;
    }

    [Import]
    public required Lazy<TypeRegistrySource> Registry
    {
        get;
        init;
    }

    [Import]
    public required AssemblyCatalogSource AssemblyProvider
    {
        get;
        init;
    }

    [Import]
    public required StatusService ScanOptions
    {
        get;
        init;
    }

    [Import]
    public required Lazy<IDependencyHost> AdditionalSources
    {
        get;
        init;
    }

    /// <summary>
    /// Set only after every registration pass in EnsureInitialized finishes, so an exception
    /// partway leaves it false and the next call repeats the pass; already indexed assemblies are
    /// then skipped.
    /// </summary>
    [MemberNotNullWhen(true, "_additionalXmlnsDefinitionAssemblies")]
    bool IsInitialized
    {
        get;
        set;
    }

    public bool IsAllowed(AssemblyInfo assembly)
    {
        // In Unrestricted mode every assembly passes; in any other mode only those outside
        // ExcludedAssemblies pass.
        if (ModeProvider.Value.blrz() == CatalogMode.Unrestricted)
            return true;

        if (ExcludedAssemblies.Contains(assembly))
            return false;

        return true;
    }

    public IReadOnlyList<AssemblyInfo> GetAssemblies()
    {
        EnsureInitialized();
        return _assemblies!;
    }

    private AssemblyInfo[] CollectAssemblies()
    {
        // Called once from EnsureInitialized; ToArray snapshots the filtered sequence, so a later
        // mode change does not alter _assemblies.
        return Registry.Value.ppt().Where(IsAllowed).ToArray();
    }

    public IEnumerable<ResourceDescriptor> GetEntries(AssemblyInfo assembly)
    {
        return GetFromIndex(_entriesByAssembly, assembly);
    }

    public IEnumerable<ResourceDescriptor> GetEntriesByName(string name)
    {
        return GetFromIndex(_entriesByName, name);
    }

    public IEnumerable<ResourceDescriptor> GetEntriesByTarget(string path)
    {
        return GetFromIndex(_entriesByPath, path);
    }

    /// <summary>
    /// Shared lookup used by all three GetEntries methods. It hands back the stored list itself,
    /// not a copy, and gives an empty array rather than null for a missing key.
    /// </summary>
    private IEnumerable<ResourceDescriptor> GetFromIndex<TKey>(Dictionary<TKey, List<ResourceDescriptor>> index, TKey key)
        where TKey : notnull
    {
        EnsureInitialized();

        if (index.TryGetValue(key, out var result))
            return result;

        return Array.Empty<ResourceDescriptor>();
    }

    public ResourceDescriptor? FindEntry(string? typeName, string? xmlNamespace)
    {
        // A null or empty type name or namespace yields null before the mode is consulted.
        if (string.IsNullOrEmpty(typeName) || string.IsNullOrEmpty(xmlNamespace))
            return null;

        ResourceDescriptor? entry;
        // Only Unrestricted mode builds an entry; every other mode returns null.
        if (ModeProvider.Value.blrz() == CatalogMode.Unrestricted)
            entry = CreateEntry(typeName, xmlNamespace!);
        else
            entry = null;

        return entry;
    }

    public static ResourceDescriptor? CreateEntry(string? typeName, string xmlNamespace)
    {
        // Only one fixed namespace string is accepted; any other namespace, or an empty type name,
        // gives null.
        if (xmlNamespace != StringTable4.airm(-662108764) || string.IsNullOrEmpty(typeName))
            return null;

        // When the name starts with a fixed prefix, the first 7 characters are removed, so the
        // prefixed and bare forms are compared alike below.
        if (typeName!.StartsWith(StringTable4.airm(-662210825), StringComparison.Ordinal))
            typeName = typeName.Remove(0, 7);

        // Only four fixed type names are accepted. ResolveTypeName's Unrestricted branch checks
        // the same four.
        if (typeName != StringTable4.airm(-662006279) &&
            typeName != StringTable4.airm(-662085083) &&
            typeName != StringTable4.airm(-662085072) &&
            typeName != StringTable4.airm(-662084926))
        {
            return null;
        }

        // A new object is built on each call rather than taken from the indexes. Name is the
        // namespace that passed the check, Path is a fixed string and Options is
        // PrimaryAssemblyId.
        return new ResourceDescriptor
        {
            Name = xmlNamespace,
            Path = StringTable4.airm(-662457626),
            Options = PrimaryAssemblyId
        };
    }

    public string? ResolveTypeName(string? typeName)
    {
        var closure = new ResolveClosure();
        closure.TypeName = typeName;
        if (string.IsNullOrEmpty(closure.TypeName))
            return null;

        // Evaluate only runs when a mode branch reads Value, so in modes other than Unrestricted
        // and Limited it never runs.
        var resolvedName = LazyEvaluation.Create<string>(closure.Evaluate);

        var mode = ModeProvider.Value.blrz();
        // Unrestricted maps the four names CreateEntry accepts to the namespace CreateEntry
        // requires. Limited maps only the first of those names to a different string. Every other
        // case returns null.
        if (mode == CatalogMode.Unrestricted)
        {
            var name = resolvedName.Value;
            if (name == StringTable4.airm(-662006279) ||
                name == StringTable4.airm(-662085083) ||
                name == StringTable4.airm(-662085072) ||
                name == StringTable4.airm(-662084926))
            {
                return StringTable4.airm(-662108764);
            }
        }
        else if (mode == CatalogMode.Limited)
        {
            if (resolvedName.Value == StringTable4.airm(-662006279))
                return StringTable4.airm(-662078381);
        }

        return null;
    }

    public AssemblyInfo[] ResolveAssemblies(string assemblyName)
    {
        var closure = new FilterClosure();
        closure.AssemblyName = assemblyName;
        // A null name throws ArgumentNullException and an empty name throws ArgumentException,
        // both before initialisation is triggered.
        if (closure.AssemblyName == null)
            throw new ArgumentNullException(StringTable4.airm(-662084898));
        if (closure.AssemblyName.Length == 0)
            throw new ArgumentException(StringTable4.airm(-662084885), StringTable4.airm(-662084978));

        EnsureInitialized();

        lock (_sync)
        {
            // A memo hit returns the same array instance that earlier callers received.
            if (_resolvedAssemblies.TryGetValue(closure.AssemblyName, out var result))
                return result;

            var assemblies = new HashSet<AssemblyInfo>(NameComparer.Simple());
            // Starts from AssemblyProvider.bbku(), with duplicates collapsed under the Simple
            // comparer.
            assemblies.UnionWith(AssemblyProvider.bbku());

            // Scans indexed assemblies not already in the set. The break stops at the first match,
            // so at most one assembly is added by this loop per call.
            foreach (var pair in _entriesByAssembly)
            {
                if (assemblies.Contains(pair.Key))
                    continue;

                // The delegate is created on the first assembly examined and reused for every
                // later list in the same call.
                closure.MatchFilter ??= new Func<ResourceDescriptor, bool>(closure.Matches);
                if (pair.Value.Any(closure.MatchFilter))
                {
                    assemblies.Add(pair.Key);
                    break;
                }
            }

            result = assemblies.ToArray();
            // Stored under the name as given, using ordinal comparison, so names differing only in
            // case are memoised separately.
            _resolvedAssemblies[closure.AssemblyName] = result;
            return result;
        }
    }

    public void RegisterAssembly(AssemblyInfo assembly)
    {
        if (assembly == null)
            throw new ArgumentNullException(StringTable4.airm(-662084965));

        lock (_sync)
        {
            // An already indexed assembly is a no-op and leaves the memo intact.
            if (_entriesByAssembly.ContainsKey(assembly))
                return;

            // The memo is cleared before the context lookup, so it is cleared even when no context
            // is found.
            _resolvedAssemblies.Clear();

            var context = Registry.Value.bffd(assembly);
            // With no context, nothing is indexed and no key is added, so a later call for the
            // same assembly tries again.
            if (context == null)
                return;

            // ToList runs the lazy query once, so the same materialised list is both stored and
            // indexed.
            var entries = ReadEntries((AssemblyDescriptor)context).ToList();
            _entriesByAssembly[assembly] = entries;
            IndexEntries(entries);
        }
    }

    private static IEnumerable<ResourceDescriptor> ReadEntries(AssemblyDescriptor descriptor)
    {
        var closure = new AssemblyClosure();
        closure.Assembly = descriptor.__n77da3365858d176a21e9da0f();

        // Built-in assemblies get the fixed list and their attributes are never read.
        if (BuiltInAssemblies.Contains(closure.Assembly))
            return CreateBuiltInEntries(closure.Assembly);

        var attributes = descriptor.__n7c7549162f9b9d1caa29a73b();

        // Both filters are cached in ExportFilterCache's static fields on first use and shared by
        // all later calls.
        var exportFilter = ExportFilterCache.ExportFilter ??= new Func<AttributeDescriptor, bool>(ExportFilterCache.Instance.IsExported);
        var entryFilter = ExportFilterCache.EntryFilter ??= new Func<ResourceDescriptor, bool>(ExportFilterCache.Instance.IsValid);

        // Each exported attribute becomes a descriptor through closure.CreateEntry, and the
        // results are filtered again. Nothing runs until the caller enumerates.
        return attributes
            .Where(exportFilter)
            .Select(new Func<AttributeDescriptor, ResourceDescriptor>(closure.CreateEntry))
            .Where(entryFilter);
    }

    /// <summary>
    /// Returns fifteen descriptors, all with the given assembly as Options. Fourteen share one
    /// namespace and differ only in Path; the last uses the namespace CreateEntry checks for.
    /// </summary>
    private static IEnumerable<ResourceDescriptor> CreateBuiltInEntries(AssemblyInfo assembly)
    {
        var xmlNamespace = StringTable4.airm(-662108616);

        return new[]
        {
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662077884), Options = assembly },
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662084976), Options = assembly },
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662084943), Options = assembly },
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662084753), Options = assembly },
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662084748), Options = assembly },
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662084844), Options = assembly },
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662084814), Options = assembly },
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662084642), Options = assembly },
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662084614), Options = assembly },
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662084708), Options = assembly },
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662084688), Options = assembly },
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662084524), Options = assembly },
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662084600), Options = assembly },
            new ResourceDescriptor { Name = xmlNamespace, Path = StringTable4.airm(-662084565), Options = assembly },
            new ResourceDescriptor { Name = StringTable4.airm(-662108764), Path = StringTable4.airm(-662084406), Options = assembly },
        };
    }

    private void EnsureInitialized()
    {
        lock (_sync)
        {
            if (IsInitialized)
                return;

            // _assemblies is filled first, but its members are registered last. Order matters only
            // for which call adds an assembly first, since later duplicates are skipped.
            _assemblies = CollectAssemblies();
            // The assembly holding MarkupExtension is registered ahead of the others, without an
            // IsAllowed check.
            RegisterAssembly(AssemblyIdentity5.lfa(typeof(MarkupExtension).Assembly.GetName()));
            // Assemblies from AssemblyProvider.bbkv() are also registered without an IsAllowed
            // check.
            foreach (var assembly in AssemblyProvider.bbkv())
            {
                RegisterAssembly(assembly);
            }
            // Additional sources are scanned only while ScanOptions.IsTrialActive() is true, and
            // each must pass IsAllowed.
            if (ScanOptions.IsTrialActive())
            {
                foreach (var assembly in AdditionalSources.Value.bdah.__n77da3365858d176a21e9da0f())
                {
                    if (IsAllowed(assembly))
                        RegisterAssembly(assembly);
                }
            }
            foreach (var assembly in _assemblies)
            {
                RegisterAssembly(assembly);
            }

            // Set last, so a lookup never sees the flag true while the passes above are
            // unfinished.
            IsInitialized = true;
        }
    }

    private void IndexEntries(IEnumerable<ResourceDescriptor> entries)
    {
        // Already held when this is reached from RegisterAssembly; the re-entrant lock keeps the
        // method safe if it is called on its own.
        lock (_sync)
        {
            foreach (var entry in entries)
            {
                var name = entry.Name;
                if (!string.IsNullOrEmpty(name))
                {
                    if (!_entriesByName.TryGetValue(name, out var list))
                    {
                        list = new();
                        _entriesByName[name] = list;
                    }
                    list.Add(entry);
                }

                var path = entry.Path;
                if (!string.IsNullOrEmpty(path))
                {
                    if (!_entriesByPath.TryGetValue(path, out var list))
                    {
                        list = new();
                        _entriesByPath[path] = list;
                    }
                    list.Add(entry);
                }
            }
        }
    }

    [Serializable]
    private sealed partial class ExportFilterCache
    {
        /// <summary>
        /// Filled lazily by ReadEntries; both delegates are bound to Instance.
        /// </summary>
        public static Func<AttributeDescriptor, bool>? ExportFilter;
        public static Func<ResourceDescriptor, bool>? EntryFilter;
        public static readonly ExportFilterCache Instance = new ExportFilterCache();
    }

    private sealed partial class ResolveClosure
    {
        public string? TypeName;
    }

    private sealed partial class FilterClosure
    {
        public string? AssemblyName;
        public Func<ResourceDescriptor, bool>? MatchFilter;
    }

    private sealed partial class AssemblyClosure
    {
        public AssemblyInfo Assembly = null!;
    }
}
