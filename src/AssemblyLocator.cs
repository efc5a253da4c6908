/*
 * Finds the file path for a requested assembly using the deployment manifest. Availability is
 * computed once: it needs the manifest's configuration and versioning info, and it builds an
 * existence key from the record's assembly name and version or from the layout reference, caching
 * the answer in two flags. ResolveFilePath and GetCandidatePaths check that cache, then take
 * candidate paths from the versioning info through GetCandidatePathsCore. ResolveFilePath also
 * lets the first locator result accepted by HasOutcome veto the lookup or reorder the candidates
 * before the first remaining path is returned.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using Talrono.FX;
using Talrono.FX.IO;
using Talrono.FX.Linq;

[Export]
sealed partial class AssemblyLocator
{
    [ImportingConstructor]
    public AssemblyLocator(
        Lazy<IRecord2> record,
        IQueryable layout,
        Lazy<DeploymentManifest> manifest,
        Lazy<IAssemblyResolver> assemblyResolver)
    {
        Record = record;
        Layout = layout;
        Manifest = manifest;
        AssemblyResolver = assemblyResolver;
    }

    public bool IsAvailable()
    {
        EnsureIsAvailable();
        return _IsAvailable;
    }

    /// <summary>
    /// Computes availability at most once, so later changes to the manifest or record are not
    /// re-examined. If IsAvailableCore throws, the latch stays unset and the next call tries again.
    /// </summary>
    void EnsureIsAvailable()
    {
        if (_IsAvailableImmutable)
            return;

        _IsAvailable = IsAvailableCore();
        _IsAvailableImmutable = true;
    }

    bool IsAvailableCore()
    {
        if (Manifest.Value.Configuration == null)
            return false;

        if (Manifest.Value.VersioningInfo == null)
            return false;

        var record = Record.Value;

        string? executableExistenceString = null;

        string? executableExistenceStringFallback = null;

        var reference = Layout.GetReference();
        // For one reference kind the key comes from the record's assembly name and version,
        // otherwise from the reference's kind and variant joined by an underscore.
        if (reference.GetKind() == StringTable4.Get(-662232345))
        {
            if (record.GetAssemblyName() != null)
            {
                Version? v = record.Version ?? record.GetVersion();
                executableExistenceString = string.Format(CultureInfo.InvariantCulture, "{0}_{1}", record.GetAssemblyName(), v?.ToString(2));
                if (v != null && v.Build != -1)
                {
                    executableExistenceStringFallback = string.Format(CultureInfo.InvariantCulture, "{0}_{1}", record.GetAssemblyName(), v.ToString(3));
                }
            }
        }
        else
        {
            executableExistenceString = string.Format(CultureInfo.InvariantCulture, "{0}_{1}", reference.GetKind(), reference.GetVariant());
        }

        // Only reachable when the record has no assembly name. The key fields are written only on
        // success, so they stay null after a false result.
        if (executableExistenceString == null)
            return false;

        ExecutableExistenceString = executableExistenceString;
        ExecutableExistenceStringFallback = executableExistenceStringFallback;
        Reference = reference;

        return true;
    }

    /// <summary>
    /// A null request returns before availability is computed. Later exits return null when the
    /// locator is unavailable, when a locator verdict is failure, or when no candidate remains.
    /// </summary>
    public string? ResolveFilePath(AssemblyInfo? assembly, FileKind kind)
    {
        var context = new LookupContext();
        context.Request = assembly;
        context.Owner = this;

        if (context.Request == null)
            return null;

        EnsureIsAvailable();

        if (!_IsAvailable)
            return null;

        // Locators are evaluated in order against the request, and deferred LINQ execution stops
        // at the first result accepted by HasOutcome. That predicate is built once and kept in
        // DelegateCache.
        IBatchResult? result = Manifest.Value.GetLocators()
            .Select(new Func<IResourceLocator, IBatchResult>(context.Evaluate))
            .FirstOrDefault(DelegateCache.FirstMatchPredicate ?? (DelegateCache.FirstMatchPredicate = DelegateCache.Instance.HasOutcome));

        // No accepted result leaves success null. An explicit false vetoes the lookup; with no
        // verdict, two specific names are refused unless kind includes Forced.
        bool? success = result?.GetSuccess();
        if (success.HasValue)
        {
            if (!success.Value)
                return null;
        }
        else if ((kind & FileKind.Forced) == 0)
        {
            string name = context.Request.Name;
            if (name.Equals(StringTable4.Get(-662451346), StringComparison.OrdinalIgnoreCase) ||
                name.Equals(StringTable4.Get(-662225758), StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
        }

        string? path;
        // Exceptions while building or enumerating candidates become a null path, except
        // control-flow exceptions and IOException, which propagate. The filters are deferred, so
        // they run inside FirstOrDefault within this try.
        try
        {
            IEnumerable<string>? candidates = GetCandidatePathsCore(context.Request);
            if (candidates == null)
                return null;

            if (result != null)
            {
                var filter = new PathFilter();
                filter.Context = context;
                candidates = candidates.Memoize();
                filter.Paths = new HashSet<string>(candidates, FileSystem.PathComparer);

                // A non-null ordering from the result replaces the candidate order. Entries are
                // kept only if PathFilter.Contains accepts them, given the set of original
                // candidates compared with FileSystem.PathComparer. A null ordering keeps the
                // original order.
                IEnumerable<string>? ordered = result.GetMessages(candidates);
                if (ordered != null)
                    candidates = ordered.Where(filter.Contains);
            }

            path = candidates.FirstOrDefault();
        }
        catch (Exception error) when (!error.IsControlFlowException() && !(error is IOException))
        {
            path = null;
        }

        return path;
    }

    /// <summary>
    /// Returns null without versioning info, or when its format version entry is missing or below
    /// 1. The entry is converted through dynamic, so a value with no implicit conversion to int
    /// throws here.
    /// </summary>
    IEnumerable<string>? GetCandidatePathsCore(AssemblyInfo? assembly)
    {
        var context = new ResolutionContext();
        context.Owner = this;
        context.Request = assembly;

        IDictionary<string, object>? versioningInfo = Manifest.Value.VersioningInfo;
        if (versioningInfo == null)
            return null;

        int formatVersion = 0;
        if (versioningInfo.TryGetValue(StringTable4.Get(-662403769), out object value))
            formatVersion = (dynamic)value;

        IEnumerable<string> paths;
        if (formatVersion >= 1)
            paths = EnumerateCandidatePaths(versioningInfo, context.Request, formatVersion);
        else
            return null;

        paths = paths.Where(context.IsMatch);
        return paths;
    }

    /// <summary>
    /// Never returns null: an unavailable locator or a null core result gives an empty sequence.
    /// </summary>
    public IEnumerable<string> GetCandidatePaths(AssemblyIdentity5? assembly)
    {
        EnsureIsAvailable();

        if (!_IsAvailable)
            return Enumerable.Empty<string>();

        return GetCandidatePathsCore(assembly) ?? Enumerable.Empty<string>();
    }

    /// <summary>
    /// Empty paths, paths with one rejected suffix and nonexistent files never match; with a null
    /// assembly, any other existing file matches. Every exception from reading the identity is
    /// swallowed, so an unreadable file counts as no match.
    /// </summary>
    bool IsMatchingFile(string path, AssemblyInfo? assembly, bool checkVersion)
    {
        if (string.IsNullOrEmpty(path))
            return false;

        if (path.EndsWith(StringTable4.Get(-662048169), StringComparison.Ordinal))
            return false;

        if (!File.Exists(path))
            return false;

        if (assembly == null)
            return true;

        AssemblyIdentity5? identity = null;
        try
        {
            identity = AssemblyReader.Read(path);
        }
        catch
        {
        }

        if (identity == null)
            return false;

        bool matches = identity.Matches(assembly, ComparisonOptions.IgnoreVersion);
        if (matches && checkVersion)
        {
            if (assembly.Version == new Version(0, 0, 0, 0) && AssemblyResolver.Value.IsLenient())
                matches = true;
            else
                matches = AreVersionsCompatible(identity.GetVersion(), assembly.Version);
        }

        return matches;
    }

    static bool AreVersionsCompatible(Version? a, Version? b)
    {
        if (a == b)
            return true;

        if (a == null || b == null)
            return false;

        return a.Major == b.Major && a.Minor == b.Minor;
    }

    readonly Lazy<IRecord2> Record;
    readonly IQueryable Layout;
    readonly Lazy<DeploymentManifest> Manifest;
    readonly Lazy<IAssemblyResolver> AssemblyResolver;

    bool _IsAvailableImmutable;
    bool _IsAvailable;

    string? ExecutableExistenceString;
    string? ExecutableExistenceStringFallback;
    AssemblyReference? Reference;

    [Serializable]
    sealed partial class DelegateCache
    {
        public static readonly DelegateCache Instance = new DelegateCache();

        public static Func<IBatchResult, bool>? FirstMatchPredicate;
        public static Func<(string, object), bool>? PairNamePredicate;
        public static Func<(string, object), bool>? PairFilter;
        public static Func<KeyValuePair<string, object>, PackageIdentity>? ExportSelector;
    }

    sealed partial class LookupContext
    {
        /// <summary>
        /// Carries the request and this locator into the per-locator Evaluate delegate and into
        /// PathFilter.
        /// </summary>
        public AssemblyInfo? Request;
        public AssemblyLocator Owner = null!;
    }

    sealed partial class PathFilter
    {
        public HashSet<string> Paths = null!;
        public LookupContext Context = null!;
    }

    sealed partial class ResolutionContext
    {
        public AssemblyLocator Owner = null!;
        public AssemblyInfo? Request;
    }
}
