/*
 * Turns a target framework and an optional name into a ManifestScanner, and lists the item names a
 * framework is compatible with, by reading XML manifests. Manifests are found first in a
 * repository on a virtual file system, then in files under enumerated runtime installs.
 * ResolveItem and FindItem check the option flags, then go through LoadItem, the cached lookup,
 * FindItemByName, ReadItemFromFiles and ReadManifest. The result is wrapped by CreateFromResult. A
 * dotted name that has no file of its own falls back to its parent scanner, and that lookup
 * recurses through LoadItem. Both kinds of lookup share one MemoryCache, keyed by the framework,
 * the name and the option flags, and ResetCache clears it.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Xml;
using Talrono.FX;
using Talrono.FX.IO.Vfs;
using Talrono.FX.Linq;

/// <summary>
/// Resolves manifests of target frameworks.
/// </summary>
internal sealed partial class ManifestScanner
{
    #region Construction

    /// <summary>
    /// Clears the cache of resolved manifests.
    /// </summary>
    public static void ResetCache()
    {
        // Both the item-name lists and the scanner lookups live in this one cache, so clearing it
        // makes the next call of either kind rebuild its entry from the manifests.
        CacheHelper.Clear(CacheHolder.Cache);
    }

    #endregion

    #region Primitives

    /// <summary>
    /// Gets a name.
    /// </summary>
    public string GetName() => name;

    readonly string name;

    /// <summary>
    /// Gets a label.
    /// </summary>
    public string GetLabel() => label;

    readonly string label;

    /// <summary>
    /// Gets a target framework.
    /// </summary>
    public ExtractedInfo GetTargetFramework() => framework;

    readonly ExtractedInfo framework;

    /// <summary>
    /// Gets a sequence of items.
    /// </summary>
    public IReadOnlyList<ContentFilter> GetItems() => items;

    readonly IReadOnlyList<ContentFilter> items;

    /// <summary>
    /// Gets a sequence of manifest items.
    /// </summary>
    public IEnumerable<ManifestItem> GetItemsOfType()
    {
        // OfType keeps only elements whose runtime type is ManifestItem or derives from it, and
        // skips the rest without throwing.
        return GetItems().OfType<ManifestItem>();
    }

    #endregion

    #region Identity

    /// <summary>
    /// Gets a parent manifest.
    /// </summary>
    public ManifestScanner? Parent => parent;

    /// <summary>
    /// FindItemByName sets ResolutionResult.Parent only when it resolves a dotted name through the
    /// scanner for its prefix; results read straight from a manifest file leave it unset.
    /// </summary>
    readonly ManifestScanner? parent;

    #endregion

    #region Helpers

    /// <summary>
    /// Gets a name for <paramref name="tfm"/> if it is not <see langword="null"/>, 
    /// otherwise returns <see langword="null"/>.
    /// </summary>
    /// <param name="tfm">A target framework.</param>
    /// <returns>The name.</returns>
    /// <exception cref="ProcessingException"><paramref name="tfm"/> is not <see langword="null"/>, 
    /// but its name cannot be inferred out of it.</exception>
    [return: NotNullIfNotNull("tfm")]
    public static string? ResolveName(ExtractedInfo? tfm)
    {
        // A null input gives null, as NotNullIfNotNull states; a non-null framework that FindLabel
        // cannot name throws instead of returning null.
        if (tfm is null)
            return null;

        return FindLabel(tfm) ??
            throw new ProcessingException(string.Format(ErrorStrings.TargetFrameworkIdentificationFailedExceptionMessage, tfm));
    }

    /// <summary>
    /// Gets a name for <paramref name="tfm"/> if it can be inferred, 
    /// otherwise returns <see langword="null"/>.
    /// </summary>
    /// <param name="tfm">A target framework.</param>
    /// <returns>The name.</returns>
    public static string? FindLabel(ExtractedInfo? tfm)
    {
        if (tfm is null)
            return null;

        // For example, identifier ".NETCoreApp" with version 3.1 gives ".NETCoreApp,Version=v3.1",
        // because Version.ToString prints only the parts that were set.
        var identifier = tfm.GetIdentifier();
        // Only .NETFramework and .NETCoreApp get a name; every other identifier gives null,
        // which makes ResolveName throw.
        return (identifier == ".NETFramework" ? ".NETFramework,Version=v" + tfm.GetVersion().ToString() :
            (identifier == ".NETCoreApp" ? ".NETCoreApp,Version=v" + tfm.GetVersion().ToString() : null));
    }

    #endregion

    #region Fetcher

    /// <summary>
    /// Gets the item names <paramref name="tfm"/> is compatible with.
    /// </summary>
    /// <param name="tfm">A target framework.</param>
    /// <param name="options">Resolve options.</param>
    /// <returns>The list of item names.</returns>
    public static IReadOnlyList<string> ResolveItemNames(ExtractedInfo tfm, ResolveOptions options)
    {
        // A null tfm throws before the flags are checked; ValidateOptions then rejects turning off
        // both manifest sources at once.
        ExceptionPolyfills.ThrowIfNull(tfm, nameof(tfm));
        ValidateOptions(options);
        return FindItemNames(tfm, options);
    }

    static IReadOnlyList<string> FindItemNames(ExtractedInfo tfm, ResolveOptions options)
    {
        // A blank identifier gives an empty array at once, with no cache entry and no search.
        if (!StringChecks.HasNonWhiteSpace(tfm.GetIdentifier().AsSpan()))
            return Array.Empty<string>();

        // Caching is on by default and is skipped only when the DisableCaching bit is set.
        if ((options & ResolveOptions.DisableCaching) == 0)
            return LoadItemNames(tfm, options);

        return BuildItemNames(tfm, options);
    }

    static IReadOnlyList<string> LoadItemNames(ExtractedInfo tfm, ResolveOptions options)
    {
        var cache = CacheHolder.Cache;
        // The doubled braces are literal braces. With flags 0 the key has the form
        // {tfa=<tfm>,flags=0}, so the same framework asked with different options gets separate
        // entries. The "tfa=" prefix keeps these keys apart from scanner keys, which start with
        // "attribute=".
        var cacheKey = FormattableString.Invariant($"{{tfa={tfm},flags={(int)options}}}");

        var fetchResult = cache.Get(cacheKey);
        // MemoryCache.Get returns null for a missing key. BuildItemNames never returns null, so a
        // hit is always a stored list.
        if (fetchResult == null)
        {
            var result = BuildItemNames(tfm, options);
            cache.Set(cacheKey, result, CacheHolder.CreateCacheItemPolicy());
            return result;
        }

        return (IReadOnlyList<string>)fetchResult;
    }

    static IReadOnlyList<string> BuildItemNames(ExtractedInfo tfm, ResolveOptions options)
    {
        // The set merges names that differ only by case. Repository names are added first, so when
        // both sources report the same name, the repository's spelling is the one kept.
        var result = new HashSet<string>(ComparerFactory.CreateStringInvariantIgnoreCaseComparer());

        if ((options & ResolveOptions.DisableRepositoryFind) == 0)
            result.UnionWith(GetLibraryNames(tfm));

        if ((options & ResolveOptions.DisableDirectFind) == 0)
            result.UnionWith(GetSourceNames(tfm));

        var r = new List<string>();
        // The set's contents are copied, in the order XmlHelper.ToOrderedCollection gives, into a
        // new list that is then wrapped before it is returned or cached.
        r.AddRange(XmlHelper.ToOrderedCollection(result));
        return new ReadOnlyWrapper<string>(r);
    }

    static IEnumerable<string> GetSourceNames(ExtractedInfo tfm)
    {
        // Current, user and shared runtimes are left out of this search. Names from the remaining
        // runtimes are flattened and deduplicated without regard to case before BuildItemNames
        // merges them again.
        return RuntimeLocator.EnumerateRuntimes(SearchFlags.ExcludeCurrent | SearchFlags.ExcludeUser | SearchFlags.ExcludeShared)
            .SelectMany(provider => EnumerateSourceNames(provider, tfm))
            .Distinct(ComparerFactory.CreateStringInvariantIgnoreCaseComparer());
    }

    #endregion

    #region Resolver

    /// <summary>
    /// Gets a <see cref="ManifestScanner"/> that matches given target framework <paramref name="tfm"/> and <paramref name="name"/>, 
    /// otherwise throws <see cref="ProcessingException"/>.
    /// </summary>
    /// <param name="tfm">The target framework.</param>
    /// <param name="name">
    /// The explicit name.
    /// <para>Can be <see langword="null"/>.</para>
    /// </param>
    /// <param name="options">Resolve options.</param>
    /// <returns>The instance of <see cref="ManifestScanner"/>.</returns>
    public static ManifestScanner ResolveItem(ExtractedInfo tfm, string? name, ResolveOptions options)
    {
        ExceptionPolyfills.ThrowIfNull(tfm, nameof(tfm));
        ValidateOptions(options);

        // With no explicit name, ResolveName throws for any identifier other than .NETFramework or
        // .NETCoreApp. Otherwise a failed lookup gives null, which is turned into a
        // ProcessingException that carries both inputs.
        return LoadItem(tfm, name ?? ResolveName(tfm), options) ??
            throw new ProcessingException(string.Format(StringTable2.GetString(1680965407), tfm, name));
    }

    /// <summary>
    /// Gets a <see cref="ManifestScanner"/> that matches given target framework <paramref name="tfm"/>, 
    /// otherwise returns <see langword="null"/>.
    /// </summary>
    /// <param name="tfm">
    /// The target framework.
    /// <para>Can be <see langword="null"/>.</para>
    /// </param>
    /// <param name="name">
    /// The explicit name.
    /// <para>Can be <see langword="null"/>.</para>
    /// </param>
    /// <param name="options">Resolve options.</param>
    /// <returns>
    /// The instance of <see cref="ManifestScanner"/> or <see langword="null"/> if the provided inputs cannot be resolved.</returns>
    public static ManifestScanner? FindItem(ExtractedInfo? tfm, string? name, ResolveOptions options)
    {
        // The flags are checked before the null test, so a bad flag pair throws even when tfm is
        // null. After that, this method returns null where ResolveItem would throw.
        ValidateOptions(options);

        if (tfm == null)
            return null;

        if (name == null)
        {
            name = FindLabel(tfm);
            if (name is null)
                return null;
        }

        return LoadItem(tfm, name, options);
    }

    [StackTraceHidden]
    static void ValidateOptions(ResolveOptions options)
    {
        // Both bits are masked out and compared with the pair, so only setting both throws. For
        // example, DisableDirectFind alone passes, and the repository is then the only source.
        if ((options & (ResolveOptions.DisableRepositoryFind | ResolveOptions.DisableDirectFind)) ==
            (ResolveOptions.DisableRepositoryFind | ResolveOptions.DisableDirectFind))
        {
            throw new ArgumentException(string.Format(
                ErrorStrings.IncompatibleFlagsPairExceptionMessage,
                nameof(ResolveOptions) + "." + nameof(ResolveOptions.DisableRepositoryFind),
                nameof(ResolveOptions) + "." + nameof(ResolveOptions.DisableDirectFind)), nameof(options));
        }
    }

    static ManifestScanner? LoadItem(ExtractedInfo tfm, string name, ResolveOptions options)
    {
        // Blank input returns before the cache is used, so no entry is stored for it.
        if (!StringChecks.HasNonWhiteSpace(name.AsSpan()) || !StringChecks.HasNonWhiteSpace(tfm.GetIdentifier().AsSpan()))
            return null;

        if ((options & ResolveOptions.DisableCaching) == 0)
            return LoadItemCached(tfm, name, options);

        var result = FindItemByName(tfm, name, options);
        return CreateFromResult(in result);
    }

    static ManifestScanner? LoadItemCached(ExtractedInfo tfm, string name, ResolveOptions options)
    {
        var cache = CacheHolder.Cache;
        // The key holds the framework, the name and the numeric flags, so each combination is
        // cached on its own.
        var cacheKey = FormattableString.Invariant($"{{attribute={tfm},moniker={name},flags={(int)options}}}");

        var fetchResult = cache.Get(cacheKey);
        if (fetchResult == null)
        {
            var found = FindItemByName(tfm, name, options);
            var result = CreateFromResult(in found);
            // MemoryCache.Set rejects a null value, so a failed lookup is stored as Unit.Value.
            // The later "as ManifestScanner" cast turns that back into null, which means misses
            // are remembered as well as hits.
            var resultOrSingleton = result ?? (object)Unit.Value;
            cache.Set(cacheKey, resultOrSingleton, CacheHolder.CreateCacheItemPolicy());
            return result;
        }

        // Treat the Unit as null value.
        return fetchResult as ManifestScanner;
    }

    static ResolutionResult? FindItemByName(ExtractedInfo tfm, string name, ResolveOptions options)
    {
        // The file name is the requested name plus a fixed suffix taken from the string table; a
        // manifest found this way wins over the dotted fallback.
        var result = ReadItemFromFiles(tfm, name + StringTable2.GetString(1680965373), options);
        if (result.HasValue)
            return result;

        // For example, "A.B.C" splits at the last dot into parent "A.B" and item "C". Resolving
        // "A.B" may in turn split into "A" and "B". Each step shortens the name, so the recursion
        // ends, and when caching is on the parent lookups are cached too.
        int index = name.LastIndexOf('.');
        if (index != -1)
        {
            string itemName = name.Substring(index + 1);
            string parentName = name.Substring(0, index);

            var parent = LoadItem(tfm, parentName, options);
            if (parent != null)
            {
                // Only the parent's items that MatchesName accepts for the last segment are kept;
                // if none match, the method goes on to return null.
                var items = parent.GetItems().Where(item => MatchesName(item, itemName)).Memoize(true);
                if (items.Any())
                {
                    // Path keeps the full dotted name that was asked for, and Framework is the
                    // parent's framework, not tfm. A "*" segment is written into Name as "0.0".
                    return new ResolutionResult
                    {
                        Name = parent.GetName() + StringTable2.GetString(1680878888) + NormalizeLegacyName(itemName) + StringTable2.GetString(1680915998),
                        Path = name,
                        Framework = parent.GetTargetFramework(),
                        Items = items,
                        Parent = parent,
                    };
                }
            }
        }

        return null;
    }

    static ResolutionResult? ReadItemFromFiles(ExtractedInfo tfm, string fileName, ResolveOptions options)
    {
        var items = new List<ContentFilter>();

        string? name = null;
        string? label = null;
        ExtractedInfo? framework = null;
        bool resolved = false;
        bool found = false;

        if ((options & ResolveOptions.DisableRepositoryFind) == 0)
        {
            using var vfs = FileSystemProvider.Open();

            // The repository path is root, file name, version text, then the fixed repository file
            // name; for version 4.8 the version segment is "4.8".
            var relativeFilePath = vfs.JoinPaths(
                TargetFrameworkRegistry.RepositoryFrameworkRootPath,
                fileName,
                tfm.GetVersion().ToString(),
                TargetFrameworkRegistry.RepositoryFileName);

            if (vfs.FileExists(relativeFilePath))
            {
                using var stream = vfs.ReadFile(relativeFilePath);
                found = ReadManifest(stream, tfm, items, null, out name, out label, out framework, true);
                // resolved is set as soon as the repository file exists, even when its framework
                // differs from tfm. The direct search is then skipped and the lookup yields null.
                resolved = true;
            }
        }

        if (!resolved && (options & ResolveOptions.DisableDirectFind) == 0)
        {
            // Candidates from every runtime are ordered by descending version, and the first path
            // that exists on disk is used, so the newest available manifest wins.
            var filePathToUse = RuntimeLocator.EnumerateRuntimes(SearchFlags.None)
                .SelectMany(provider => EnumerateViews(provider, fileName, tfm))
                .OrderByDescending(view => GetViewVersion(view))
                .Select(view => GetViewPath(view))
                .FirstOrDefault(File.Exists);

            if (filePathToUse is not null)
            {
                try
                {
                    using var stream = File.OpenRead(filePathToUse);
                    // Direct files are read with throwOnInvalidFormat false, so unknown child
                    // elements are skipped here, while repository files throw on them.
                    found = ReadManifest(stream, tfm, items, null, out name, out label, out framework, false);
                }
                catch (Exception ex) when (!ex.IsControlFlowException())
                {
                    // Failures while opening or parsing, other than those IsControlFlowException
                    // picks out, are rethrown as FileLoadException carrying the file path and the
                    // original error.
                    throw new FileLoadException(ErrorStrings.TargetFrameworkProfileFileLoadExceptionMessage, filePathToUse, ex);
                }
                resolved = true;
            }
        }

        // Null means that no enabled source had a file, or that the file found describes another
        // framework.
        if (!resolved || !found)
            return null;

        // Duplicates are removed by ContentFilter's own equality, and the order of first
        // appearance is kept.
        items = items.Distinct().ToList();

        // found being true means ReadManifest set name, label and framework, so the null-forgiving
        // operators rely on its NotNullWhen contract.
        return new ResolutionResult
        {
            Name = name!,
            Path = label!,
            Framework = framework!,
            Items = items,
        };
    }

    static bool ReadManifest(
        Stream stream,
        ExtractedInfo? tfm,
        List<ContentFilter>? items,
        HashSet<string>? names,
        [NotNullWhen(true)] out string? name,
        [NotNullWhen(true)] out string? label,
        [NotNullWhen(true)] out ExtractedInfo? framework,
        bool throwOnInvalidFormat)
    {
        using var reader = XmlHelper.CreateReader(stream);

        // A missing root element throws whatever throwOnInvalidFormat says; that flag affects only
        // unknown child elements.
        if (!reader.ReadToNextSibling(Schema.SoftwareModelElementName))
            throw new XmlException(string.Format(MessageResources.XmlTagNotFoundExceptionMessage(), Schema.SoftwareModelElementName));

        // A missing identifier or version attribute throws, and Version.Parse throws on malformed
        // text. framework is assigned before the match test, so on a mismatch it still holds the
        // parsed value.
        framework = ExtractedInfo.Create(
            XmlAttributeReader.GetAttributeOrThrow(reader, Schema.IdentifierAttributeName),
            Version.Parse(XmlAttributeReader.GetAttributeOrThrow(reader, Schema.VersionAttributeName)));

        // Matching uses ExtractedInfo's != operator; a null tfm accepts any framework.
        if (tfm != null && framework != tfm)
        {
            name = null;
            label = null;
            return false;
        }

        name = XmlAttributeReader.GetAttributeOrThrow(reader, Schema.ModelIdentifierAttributeName);
        label = XmlAttributeReader.GetAttributeOrThrow(reader, Schema.ModelFriendlyNameAttributeName);

        // With neither list asked for, the child elements are never read, and only the root
        // attributes count.
        if (items == null && names == null)
        {
            // Special simple case. No iteration over extra elements is required.
            return true;
        }

        // ReadStartElement moves past the root's start tag, so the loop starts on its first child
        // and stops at the root's end tag.
        reader.ReadStartElement();
        bool advanced;

        while (reader.NodeType != XmlNodeType.EndElement)
        {
            advanced = false;
            switch (reader.NodeType)
            {
                case XmlNodeType.Text:
                    break;

                case XmlNodeType.Element:
                    var localName = reader.Name;

                    if (localName == Schema.TargetFrameworkElementName)
                    {
                        // <TargetFramework>

                        string? explicitMonikers = reader.GetAttribute(Schema.CompatibleWithTargetFrameworksAttributeName);

                        // For example, "net48; net472;;" gives ["net48", "net472"]:
                        // RemoveEmptyEntries drops the empty piece and Trim removes the space.
                        var compatibleMonikers = String.IsNullOrWhiteSpace(explicitMonikers) ?
                            Array.Empty<string>() :
                            explicitMonikers!.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();

                        names?.UnionWith(compatibleMonikers);

                        if (items is not null)
                        {
                            // <Model>

                            string kind = XmlAttributeReader.GetAttributeOrThrow(reader, Schema.ModelKindAttributeName);
                            string? friendlyName = reader.GetAttribute(Schema.ModelFriendlyNameAttributeName);
                            string identifier = XmlAttributeReader.GetAttributeOrThrow(reader, Schema.ModelIdentifierAttributeName);
                            Version version = Version.Parse(XmlAttributeReader.GetAttributeOrThrow(reader, Schema.VersionAttributeName));
                            // The binary attribute is parsed to bytes and stored as the identity's
                            // PublicKeyToken; the version comes from the element itself, not from
                            // the root.
                            byte[] fileHash = XmlHelper.ParseBinary(XmlAttributeReader.GetAttributeOrThrow(reader, StringTable2.GetString(1680964061)));

                            var identity = new AssemblyIdentity2 { Name = identifier };
                            identity.Set(version);
                            identity.Set(CultureInfo.InvariantCulture);
                            identity.PublicKeyToken = fileHash;

                            ContentFilter r;
                            // The kind attribute picks the item type. Framework kind gives an
                            // ExtendedItem with one extra attribute, profile kind gives a
                            // ManifestItem, and any other kind throws in both reading modes.
                            if (kind == Schema.FrameworkKind)
                            {
                                var extendedItem = new ExtendedItem
                                {
                                    FriendlyName = friendlyName,
                                    Identity = identity,
                                    CompatibleTargetFrameworks = compatibleMonikers,
                                };
                                extendedItem.SetAttribute(Empty.Nullify(reader.GetAttribute(StringTable2.GetString(1680964075))));
                                r = extendedItem;
                            }
                            else if (kind == Schema.ProfileKind)
                            {
                                r = new ManifestItem
                                {
                                    FriendlyName = friendlyName,
                                    Identity = identity,
                                    CompatibleTargetFrameworks = compatibleMonikers,
                                };
                            }
                            else
                            {
                                throw new XmlException($"Invalid target framework usage model kind '{kind}'.");
                            }

                            items.Add(r);
                        }
                    }
                    else
                    {
                        // Not a known standard element. 
                        // Functionality depends on the current execution mode.
                        if (throwOnInvalidFormat)
                        {
                            // This throw happens only in repository mode; in direct mode the
                            // unknown element is skipped over the same way as a known one.
                            throw new XmlException(
                                string.Format(MessageResources.XmlUnknownElementExceptionMessage(), localName));
                        }
                    }

                    // Text inside a child element is consumed up to its end tag, which leaves the
                    // reader on the following sibling, so Read is not called for that pass.
                    if (!reader.IsEmptyElement)
                    {
                        reader.ReadString();

                        // </Whatever>
                        reader.ReadEndElement();
                        advanced = true;
                    }

                    break;

                default:
                    // Any node type other than text or element, such as a comment, ends the parse
                    // with an XmlException.
                    throw new XmlException(string.Format(MessageResources.XmlInvalidTokenTypeReadExceptionMessage(), reader.Name, reader.NodeType));
            }

            // Read runs only when the element branch has not already moved the reader on; if Read
            // hits the end of the input, the loop stops and the method still returns true.
            if (!advanced && !reader.Read())
                break;
        }

        return true;
    }

    [return: NotNullIfNotNull("model")]
    static ManifestScanner? CreateFromResult(in ResolutionResult? model)
    {
        if (model.HasValue)
        {
            var value = model.Value;
            // The struct is passed to the constructor by in reference, so it is not copied for the
            // call.
            return new ManifestScanner(in value);
        }

        return null;
    }

    #endregion

    #region Extensions

    internal static string NormalizeLegacyName(string name)
    {
        // "*" becomes "0.0" and any other name is returned unchanged; FindItemByName uses this to
        // build the resolved name of a dotted child.
        return name == "*" ? "0.0" : name;
    }

    #endregion

    static partial class CacheHolder
    {
        /// <summary>
        /// One cache for the whole process, named from the string table, is shared by the item-name
        /// and scanner lookups and is emptied by ResetCache.
        /// </summary>
        public static readonly MemoryCache Cache = new MemoryCache(StringTable2.GetString(1680964658));
    }

    readonly partial struct ResolutionResult
    {
        readonly string name;
        readonly string path;
        readonly ExtractedInfo framework;
        readonly IEnumerable<ContentFilter> items;
        /// <summary>
        /// parent is set only for results built through the dotted-name fallback.
        /// </summary>
        readonly ManifestScanner? parent;
    }
}
