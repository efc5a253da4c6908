/*
 * Finds package nodes by an assembly reference (tfm) and a dotted name, and lists the names that
 * can be looked up for a tfm. Nodes come from an XML manifest, looked for first in an embedded
 * archive and then among files found through the enumerated runtimes. A dotted name with no
 * manifest of its own falls back to its parent node, the part before the last dot, and keeps only
 * the parent's assets that match the last segment. The public entry points validate the options
 * first and then share one MemoryCache for nodes and name lists, unless the NoCache flag is set.
 */
#nullable enable

using Talrono.FX;
using Talrono.FX.IO.Vfs;
using Talrono.FX.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Runtime.CompilerServices;
using System.Xml;

sealed partial class PackageNode
{
    readonly string m_Name;
    readonly string m_Location;
    readonly AssemblyReference m_Identity;
    readonly IReadOnlyList<NamedDescriptor> m_Assets;
    readonly PackageNode? m_Parent;

    /// <summary>
    /// Registers the shared cache with CacheRegistry. The lookups below use CacheStore.Cache
    /// whether or not this has been called.
    /// </summary>
    public static void Initialize()
    {
        CacheRegistry.Register(CacheStore.Cache);
    }

    public string GetName() => m_Name;

    public string GetLocation() => m_Location;

    public AssemblyReference GetIdentity() => m_Identity;

    public IReadOnlyList<NamedDescriptor> GetAssets() => m_Assets;

    /// <summary>
    /// Keeps only the DefinitionKey assets, so descriptors built as NameKey from the manifest are
    /// left out.
    /// </summary>
    public IEnumerable<DefinitionKey> GetPackageEntries() => GetAssets().OfType<DefinitionKey>();

    public PackageNode? Parent => m_Parent;

    /// <summary>
    /// Returns null for a null tfm. Otherwise it returns the location from FindLocation, and throws
    /// InvalidValueException when that has no mapping, so a non-null tfm never yields null here.
    /// </summary>
    [return: NotNullIfNotNull(nameof(tfm))]
    public static string? ResolveLocation(AssemblyReference? tfm)
    {
        if (tfm is null)
            return null;

        string? location = FindLocation(tfm);
        if (location == null)
            throw new InvalidValueException(string.Format(StringTable4.GetString(-661672607), tfm));
        return location;
    }

    /// <summary>
    /// Maps a tfm to a fixed location by its identifier alone; its version plays no part. Only two
    /// identifiers are recognised, and every other identifier gives null rather than an exception.
    /// </summary>
    public static string? FindLocation(AssemblyReference? tfm)
    {
        if (tfm is null)
            return null;

        string identifier = tfm.GetIdentifier();
        if (identifier == StringTable4.GetString(-662460851))
            return StringTable4.GetString(-661672650);
        else if (identifier == StringTable4.GetString(-662461000))
            return StringTable4.GetString(-661672494);
        else
            return null;
    }

    /// <summary>
    /// Throws on a null tfm and on options that exclude both sources, then returns the name list,
    /// which may come from the cache.
    /// </summary>
    public static IReadOnlyList<string> ListLocations(AssemblyReference tfm, LookupOptions options)
    {
        ExceptionPolyfills.ThrowIfNull(tfm);
        ValidateOptions(options);

        return ListLocationsCore(tfm, options);
    }

    static IReadOnlyList<string> ListLocationsCore(AssemblyReference tfm, LookupOptions options)
    {
        // An invalid identifier gives an empty array and is never cached.
        if (!NameChecks.IsValid(tfm.GetIdentifier().AsSpan()))
            return Array.Empty<string>();

        if ((options & LookupOptions.NoCache) != 0)
            return CollectNames(tfm, options);

        return GetCachedNames(tfm, options);
    }

    static IReadOnlyList<string> GetCachedNames(AssemblyReference tfm, LookupOptions options)
    {
        var cache = CacheStore.Cache;
        // The key holds both tfm and the numeric options. The same tfm asked for with different
        // flags, for example ExcludeInstalled versus none, is cached as separate entries.
        // Invariant formatting keeps the key the same under any culture.
        string key = FormattableString.Invariant(FormattableStringFactory.Create(StringTable4.GetString(-661672456), tfm, (int)options));

        object? cached = cache.Get(key);
        // A null from Get means a miss. CollectNames never returns null, so a stored list is
        // returned as is until the policy removes it.
        if (cached == null)
        {
            var names = CollectNames(tfm, options);
            cache.Set(key, names, CacheStore.GetPolicy());
            return names;
        }

        return (IReadOnlyList<string>)cached;
    }

    static IReadOnlyList<string> CollectNames(AssemblyReference tfm, LookupOptions options)
    {
        // Names are deduplicated without regard to case, so the same name from both sources
        // appears once. If the casing differs, the embedded spelling added first is the one kept.
        var names = new HashSet<string>(StringComparers.GetIgnoreCaseComparer());

        if ((options & LookupOptions.ExcludeEmbedded) == 0)
            names.UnionWith(EnumerateEmbeddedNames(tfm));

        if ((options & LookupOptions.ExcludeInstalled) == 0)
            names.UnionWith(EnumerateInstalledNames(tfm));

        // The set is ordered by StringParsers.OrderByName and wrapped so callers get a read-only
        // list that can be shared through the cache.
        var list = new List<string>();
        list.AddRange(StringParsers.OrderByName(names));
        return new ReadOnlyListWrapper<string>(list);
    }

    static IEnumerable<string> EnumerateInstalledNames(AssemblyReference tfm)
    {
        // Each runtime found with AllDependencies contributes its names through context.GetNames
        // for this tfm. The query is lazy and only runs when UnionWith enumerates it.
        var context = new DependencyContext { reference = tfm };

        return RuntimeLocator2.EnumerateRuntimes(SearchFlags.AllDependencies)
            .SelectMany<FileSystemSource, string>(context.GetNames)
            .Distinct(StringComparers.GetIgnoreCaseComparer());
    }

    /// <summary>
    /// A null name is replaced by ResolveLocation, which throws when the tfm has no mapped
    /// location. Any lookup that still finds nothing throws InvalidValueException carrying tfm and
    /// the name as passed.
    /// </summary>
    public static PackageNode RequireNode(AssemblyReference tfm, string? name, LookupOptions options)
    {
        ExceptionPolyfills.ThrowIfNull(tfm);
        ValidateOptions(options);

        return
            FindNodeCore(tfm, name ?? ResolveLocation(tfm), options) ??
            throw new InvalidValueException(string.Format(StringTable4.GetString(-661672575), tfm, name));
    }

    /// <summary>
    /// The options are validated even for a null tfm. A null tfm, an unmapped name or a failed
    /// lookup all give null here instead of throwing.
    /// </summary>
    public static PackageNode? FindNode(AssemblyReference? tfm, string? name, LookupOptions options)
    {
        ValidateOptions(options);

        if (tfm is null)
            return null;

        name ??= FindLocation(tfm);
        if (name is null)
            return null;

        return FindNodeCore(tfm, name, options);
    }

    [StackTraceHidden]
    static void ValidateOptions(LookupOptions options)
    {
        // Excluding both the installed and the embedded source would leave nothing to search, so
        // that pair is rejected. StackTraceHidden keeps this helper's frame out of the stack
        // trace, so the ArgumentException shows at the public caller.
        const LookupOptions exclusive = LookupOptions.ExcludeInstalled | LookupOptions.ExcludeEmbedded;

        if ((options & exclusive) == exclusive)
        {
            throw new ArgumentException(
                string.Format(
                    StringTable4.GetString(-661672366),
                    StringTable4.GetString(-661672427),
                    StringTable4.GetString(-661672391)),
                StringTable4.GetString(-661672248));
        }
    }

    static PackageNode? FindNodeCore(AssemblyReference tfm, string name, LookupOptions options)
    {
        // An invalid name or identifier gives null at once, and that result is not stored in the
        // cache.
        if (!NameChecks.IsValid(name.AsSpan()) || !NameChecks.IsValid(tfm.GetIdentifier().AsSpan()))
            return null;

        if ((options & LookupOptions.NoCache) == 0)
            return FindNodeCached(tfm, name, options);

        var record = CreateRecord(tfm, name, options);
        return CreateNode(in record);
    }

    static PackageNode? FindNodeCached(AssemblyReference tfm, string name, LookupOptions options)
    {
        var cache = CacheStore.Cache;
        // This key adds the name to tfm and options, so each dotted name is cached per tfm and per
        // flag set.
        string key = FormattableString.Invariant(FormattableStringFactory.Create(StringTable4.GetString(-661672251), tfm, name, (int)options));

        object? cached = cache.Get(key);
        if (cached == null)
        {
            var record = CreateRecord(tfm, name, options);
            var node = CreateNode(in record);
            // MemoryCache cannot hold null, so a miss is stored as Unit.Value. Later calls then
            // return null from the cache without reading any manifest again until the entry
            // expires.
            cache.Set(key, (object?)node ?? Unit.Value, CacheStore.GetPolicy());
            return node;
        }

        if (cached is Unit)
            return null;

        return (PackageNode)cached;
    }

    /// <summary>
    /// Tries the name's own manifest first. If none is found, "A.B.C" splits at the last dot into
    /// parent "A.B" and item "C". The parent is resolved through FindNodeCore, cached or not, which
    /// can recurse the same way up the chain. A name with no dot and no manifest gives null.
    /// </summary>
    static PackageRecord? CreateRecord(AssemblyReference tfm, string name, LookupOptions options)
    {
        var record = LoadRecord(tfm, name + StringTable4.GetString(-661672217), options);
        if (record.HasValue)
            return record;

        int index = name.LastIndexOf('.');
        if (index != -1)
        {
            var filter = new ItemNameFilter { ItemName = name.Substring(index + 1) };
            string parentName = name.Substring(0, index);

            var parent = FindNodeCore(tfm, parentName, options);
            if (parent != null)
            {
                // The filtered sequence is read by Any() here and again later through the record's
                // Assets, so it is memoized and the filter does not run twice.
                var assets = parent.GetAssets().Where(filter.Matches).Memoize(true);
                if (assets.Any())
                {
                    // The child takes its identity from the parent and records the parent itself.
                    // Its Path is the dotted name as requested, while its Name is built from the
                    // parent's name and the normalized item name.
                    return new PackageRecord
                    {
                        Name = parent.GetName() + StringTable4.GetString(-662468289) + NormalizeName(filter.ItemName) + StringTable4.GetString(-662455238),
                        Path = name,
                        Identity = parent.GetIdentity(),
                        Assets = assets,
                        Parent = parent
                    };
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The embedded archive is tried first, and the installed runtimes only when no embedded file
    /// exists. found and success are kept apart: an embedded manifest whose identity differs from
    /// tfm sets found but not success. In that case the installed files are never tried and null is
    /// returned.
    /// </summary>
    static PackageRecord? LoadRecord(AssemblyReference tfm, string name, LookupOptions options)
    {
        var context = new LoadContext
        {
            key = name,
            reference = tfm
        };

        var assets = new List<NamedDescriptor>();
        string? recordName = null;
        string? path = null;
        AssemblyReference? identity = null;
        bool found = false;
        bool success = false;

        if ((options & LookupOptions.ExcludeEmbedded) == 0)
        {
            using var fileSystem = EmbeddedArchive.OpenEmbeddedArchive();

            // The path is built from a fixed root segment, the lookup key, the tfm version as
            // printed by Version.ToString (new Version(4, 7, 2) gives "4.7.2") and a fixed file
            // name.
            string filePath = fileSystem.JoinPaths(
                [
                    StringTable4.GetString(-661672757),
                    context.key,
                    context.reference.GetVersion().ToString(),
                    StringTable4.GetString(-661672937)
                ]);

            if (fileSystem.FileExists(filePath))
            {
                using var stream = fileSystem.ReadFile(filePath);
                success = ReadManifest(stream, context.reference, assets, null, out recordName, out path, out identity, true);
                found = true;
            }
        }

        if (!found && (options & LookupOptions.ExcludeInstalled) == 0)
        {
            // Entries from every runtime are sorted by descending version, and the first path that
            // exists on disk is used, so the highest version wins.
            string? filePath = RuntimeLocator2.EnumerateRuntimes(SearchFlags.None)
                .SelectMany<FileSystemSource, IEntry>(context.GetEntries)
                .OrderByDescending(Selectors.GetVersion)
                .Select(Selectors.GetPath)
                .FirstOrDefault(File.Exists);

            if (filePath != null)
            {
                // Any failure while opening or parsing an installed file becomes a
                // FileLoadException that names the file. Exceptions that IsControlFlowException
                // reports pass through unchanged. Errors from the embedded archive are not
                // wrapped.
                try
                {
                    using var stream = File.OpenRead(filePath);
                    success = ReadManifest(stream, context.reference, assets, null, out recordName, out path, out identity, false);
                }
                catch (Exception exception) when (!exception.IsControlFlowException())
                {
                    throw new FileLoadException(StringTable4.GetString(-661672196), filePath, exception);
                }
                found = true;
            }
        }

        if (!found || !success)
            return null;

        // Duplicates are removed by NamedDescriptor's equality, keeping the order of first
        // occurrence.
        assets = assets.Distinct().ToList();

        // success is true only when ReadManifest assigned recordName, path and identity, which the
        // NotNullWhen contract states.
        return new PackageRecord
        {
            Name = recordName!,
            Path = path!,
            Identity = identity!,
            Assets = assets
        };
    }

    /// <summary>
    /// Reads the root element and builds the identity from two of its attributes. When tfm is given
    /// and differs from that identity, it returns false before reading name or path. With both
    /// assets and aliases null, it stops after the root's attributes. Otherwise it walks the child
    /// elements; strict mode, used for the embedded archive, rejects unknown children, while lax
    /// mode skips them.
    /// </summary>
    static bool ReadManifest(
        Stream stream,
        AssemblyReference? tfm,
        List<NamedDescriptor>? assets,
        HashSet<string>? aliases,
        [NotNullWhen(true)] out string? name,
        [NotNullWhen(true)] out string? path,
        [NotNullWhen(true)] out AssemblyReference? identity,
        bool strict)
    {
        using var reader = StringParsers.CreateXmlReader(stream);

        if (!reader.ReadToNextSibling(StringTable4.GetString(-661672282)))
            throw new XmlException(string.Format(ResourceStrings.GetText1(), StringTable4.GetString(-661672282)));

        identity = AssemblyReference.Create(
            XmlReaderExtensions.GetRequiredAttribute(reader, StringTable4.GetString(-661672265)),
            Version.Parse(XmlReaderExtensions.GetRequiredAttribute(reader, StringTable4.GetString(-662438595))));

        if (tfm != null && identity != tfm)
        {
            name = null;
            path = null;
            return false;
        }

        name = XmlReaderExtensions.GetRequiredAttribute(reader, StringTable4.GetString(-662438344));
        path = XmlReaderExtensions.GetRequiredAttribute(reader, StringTable4.GetString(-661672105));

        if (assets == null && aliases == null)
            return true;

        // This consumes the root start tag, leaving the reader on the first child; the EndElement
        // check below then ends the loop at the root's closing tag.
        reader.ReadStartElement();
        bool advanced;
        do
        {
            advanced = false;
            var nodeType = reader.NodeType;
            if (nodeType == XmlNodeType.EndElement)
                break;
            // continue jumps to the loop condition, where advanced is false, so reader.Read()
            // moves past the text node.
            if (nodeType == XmlNodeType.Text)
                continue;
            if (nodeType != XmlNodeType.Element)
                throw new XmlException(string.Format(ResourceStrings.GetText3(), reader.Name, nodeType));

            if (reader.Name == StringTable4.GetString(-662232975))
            {
                string? aliasesText = reader.GetAttribute(StringTable4.GetString(-662210654));
                // For example, "a;;b" yields two aliases, because empty entries are dropped before
                // each one is normalized. A missing or blank attribute gives an empty array.
                string[] itemAliases = string.IsNullOrWhiteSpace(aliasesText)
                    ? Array.Empty<string>()
                    : aliasesText!.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(Selectors.NormalizeAlias).ToArray();

                aliases?.UnionWith(itemAliases);

                if (assets != null)
                {
                    string kind = XmlReaderExtensions.GetRequiredAttribute(reader, StringTable4.GetString(-662410444));
                    string? assetName = reader.GetAttribute(StringTable4.GetString(-662110189));
                    string assemblyName = XmlReaderExtensions.GetRequiredAttribute(reader, StringTable4.GetString(-662444999));
                    var version = Version.Parse(XmlReaderExtensions.GetRequiredAttribute(reader, StringTable4.GetString(-661672069)));
                    byte[] publicKeyToken = StringParsers.ParseHexBytes(XmlReaderExtensions.GetRequiredAttribute(reader, StringTable4.GetString(-661672179)));

                    // Every asset identity gets the invariant culture, whatever the manifest says,
                    // along with the parsed version and hex-decoded token.
                    var assemblyIdentity = new AssemblyIdentity5 { Name = assemblyName };
                    assemblyIdentity.Set(version);
                    assemblyIdentity.Set(CultureInfo.InvariantCulture);
                    assemblyIdentity.PublicKeyToken = publicKeyToken;

                    NamedDescriptor descriptor;
                    // Only two kinds are accepted, and any other kind throws with the kind in the
                    // message. Only the NameKey kind reads one extra optional attribute through
                    // SetName.
                    if (kind == StringTable4.GetString(-661672176))
                    {
                        var nameKey = new NameKey
                        {
                            Name = assetName,
                            Category = assemblyIdentity,
                            Aliases = itemAliases
                        };
                        nameKey.SetName(Empty.Nullify(reader.GetAttribute(StringTable4.GetString(-661672159))));
                        descriptor = nameKey;
                    }
                    else if (kind == StringTable4.GetString(-662019792))
                    {
                        descriptor = new DefinitionKey
                        {
                            Name = assetName,
                            Category = assemblyIdentity,
                            Aliases = itemAliases
                        };
                    }
                    else
                    {
                        throw new XmlException(StringTable4.GetString(-661672142) + kind + StringTable4.GetString(-661671978));
                    }

                    assets.Add(descriptor);
                }
            }
            else if (strict)
            {
                throw new XmlException(string.Format(ResourceStrings.GetText2(), reader.Name));
            }

            // An element with content has its text and end tag used up here, which leaves the
            // reader on the next sibling, so reader.Read() is not called for that pass. Empty
            // elements have nothing left to read.
            if (!reader.IsEmptyElement)
            {
                reader.ReadString();
                reader.ReadEndElement();
                advanced = true;
            }
        }
        while (advanced || reader.Read());

        return true;
    }

    [return: NotNullIfNotNull(nameof(model))]
    static PackageNode? CreateNode(in PackageRecord? model)
    {
        if (model.HasValue)
        {
            var record = model.Value;
            return new PackageNode(in record);
        }
        return null;
    }

    /// <summary>
    /// Swaps one fixed item name for a fixed replacement when building a child's Name, and returns
    /// any other name unchanged.
    /// </summary>
    internal static string NormalizeName(string name)
    {
        string result;
        if (name == StringTable4.GetString(-662452201))
            result = StringTable4.GetString(-661977341);
        else
            result = name;
        return result;
    }

    /// <summary>
    /// Carries loaded or derived data to the node constructor. The required members force every
    /// field except Parent to be set, and only the parent-fallback path in CreateRecord sets
    /// Parent.
    /// </summary>
    readonly struct PackageRecord
    {
        public required string Name { get; init; }

        public required string Path { get; init; }

        public required AssemblyReference Identity { get; init; }

        public required IEnumerable<NamedDescriptor> Assets { get; init; }

        public PackageNode? Parent { get; init; }
    }

    static class CacheStore
    {
        /// <summary>
        /// One named cache holds both node entries and name lists. They are told apart by their
        /// different key formats, and every entry gets the short-lived policy from GetPolicy.
        /// </summary>
        public static readonly MemoryCache Cache = new MemoryCache(StringTable4.GetString(-661672788));

        public static CacheItemPolicy GetPolicy() => CachePolicies.ShortLivedPolicy;
    }

    sealed partial class ItemNameFilter
    {
        /// <summary>
        /// Holds the last dotted segment. The instance's Matches method is the predicate applied to
        /// the parent's assets in CreateRecord.
        /// </summary>
        public string ItemName = null!;
    }

    sealed partial class LoadContext
    {
        /// <summary>
        /// The key and reference here feed context.GetEntries, which LoadRecord uses to gather
        /// candidate manifest files from each runtime.
        /// </summary>
        public string key = null!;
        public AssemblyReference reference = null!;
    }

    sealed partial class DependencyContext
    {
        /// <summary>
        /// The reference here is the tfm whose names context.GetNames returns for each runtime in
        /// EnumerateInstalledNames.
        /// </summary>
        public AssemblyReference reference = null!;
    }
}
