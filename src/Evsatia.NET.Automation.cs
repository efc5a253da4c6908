/*
 * Locates toolchain installations and resolves paths inside them, matches text against
 * pattern-based rules, and packs error codes into tagged values. ToolchainLocatorBase lazily reads
 * runtime options from a runtime-config file through a derived class's ResolvePath. PathResolver
 * probes in a fixed order: an architecture-specific subfolder first, then the plain path, then its
 * Owner. ExportedItemFinder turns patterns into regex rules, queues handler calls during ScanText,
 * and runs them only when DrainActions is called. ErrorCode2 converts to and from PackedCode2 and
 * Token2, and both conversions use the tag 53 (0x35).
 */
using Talrono.FX.Collections.Concurrent;
using Talrono.FX.IO;
using Talrono.FX.Text;
using Talrono.FX.Threading;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

abstract class ToolchainLocatorBase : IVersionSource
{
    readonly Version _version;
    PathSet _baseLocator;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    ServiceLocator3<IVersionMarker> _services;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    EvaluateOnce<ToolchainManifest> _manifest;

    public abstract string ActualName { get; }

    public abstract string ResolvePath(string? path);

    protected ToolchainLocatorBase(Version version)
    {
        _version = version;
        Initialize();
    }

    public virtual int GetPriority() => 0;

    public virtual string DisplayPath => FrameworkFolderNames.GetFrameworkFolders(BaseLocator.RootPath, Version);

    public virtual Version Version => _version;

    /// <summary>
    /// Throws when the base locator has no architecture, so SetBaseLocator must supply one before
    /// this is read.
    /// </summary>
    public Architecture Architecture => BaseLocator.Architecture ?? throw new InvalidOperationException();

    public virtual string DefaultLocation => ResolvePath("RootPath");

    public PathSet BaseLocator => _baseLocator;

    protected void SetBaseLocator(PathSet a) => _baseLocator = a;

    public T? GetService<T>() where T : class, IVersionMarker => _services.ResolveService<T>();

    internal void AddToCache(IVersionMarker a) => _services.RegisterInterfaces(a);

    void Initialize()
    {
        // Only the ReadManifest factory is stored here, so ResolvePath is not called while the
        // base constructor runs. ReadManifest runs when GetManifest reads _manifest.Value.
        _manifest = new EvaluateOnce<ToolchainManifest>(ReadManifest);
    }

    protected ToolchainManifest? GetManifest() => _manifest.Value;

    /// <summary>
    /// Returns null when the major version is below 15 or the RuntimeConfig file is missing. Only
    /// records in the runtimeOptions section count, and section and key names match
    /// case-insensitively. If a key appears more than once, the last value wins.
    /// </summary>
    ToolchainManifest? ReadManifest()
    {
        if (_version.Major < 15)
            return null;

        var rcPath = ResolvePath("RuntimeConfig");
        if (!System.IO.File.Exists(rcPath))
            return null;

        string? framework = null;
        string[]? frameworks = null;
        string? gcConcurrent = null;
        string? gcServer = null;
        string? rollForward = null;

        using var r = new StreamReader(rcPath);
        foreach (var i in RecordReader2.ReadRecords(r))
        {
            var section = i.Item1;
            var key = i.Item2;
            var value = i.Item3;

            if (!string.Equals(section, "runtimeOptions", StringComparison.OrdinalIgnoreCase))
                continue;

            if (key.Equals("framework", StringComparison.OrdinalIgnoreCase))
                framework = value;
            else if (key.Equals("frameworks", StringComparison.OrdinalIgnoreCase))
                frameworks = value.Split(',');
            else if (key.Equals("System.GC.Concurrent", StringComparison.OrdinalIgnoreCase))
                gcConcurrent = value;
            else if (key.Equals("System.GC.Server", StringComparison.OrdinalIgnoreCase))
                gcServer = value;
            else if (key.Equals("rollForward", StringComparison.OrdinalIgnoreCase))
                rollForward = value;
        }

        return new ToolchainManifest
        {
            Framework = framework,
            Frameworks = frameworks,
            GcConcurrent = gcConcurrent,
            GcServer = gcServer,
            RollForward = rollForward,
        };
    }

    protected sealed class ToolchainManifest
    {
        readonly string? _framework;
        readonly string[]? _frameworks;
        readonly string? _gcConcurrent;
        readonly string? _gcServer;
        readonly string? _rollForward;

        public string? Framework { get => _framework; init => _framework = value; }
        public string[]? Frameworks { get => _frameworks; init => _frameworks = value; }
        public string? GcConcurrent { get => _gcConcurrent; init => _gcConcurrent = value; }
        public string? GcServer { get => _gcServer; init => _gcServer = value; }
        public string? RollForward { get => _rollForward; init => _rollForward = value; }
    }
}

readonly struct DirectoryLocation : IPathResolver
{
    readonly string _path;

    public DirectoryLocation(string path)
    {
        _path = PathPolyfills.TrimEndingDirectorySeparator(path);
    }

    public string Path => _path;

    /// <summary>
    /// The architecture argument is ignored, so the result is the trimmed root combined with the
    /// subpath.
    /// </summary>
    public string CombineWith(string? subpath, Architecture? architecture) { return PathHelpers.CombineFullPath(Path, subpath); }
}

static class ValueHelper
{
    public static T Identity<T>(T a) => a;
}

static class XmlNamespaces
{
    static readonly XNamespace s_VSProjNamespace = XNamespace.Get(@"http://schemas.microsoft.com/developer/msbuild/2003");

    public static XNamespace GetNoNamespace() => XNamespace.None;
    public static XNamespace GetDefaultNamespace() => s_VSProjNamespace;
}

class PathResolver
    : RuntimeTarget
{
    readonly IEnumerable<string> _normalizedDeployments;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    readonly SearchPathList _resolver;

    public PathResolver(
        Version version,
        string imageRuntimeVersion,
        Version versionLatest,
        IEnumerable<string> normalizedDeployments,
        IEnumerable<string> deploymentArchitectures)
        : base(version, imageRuntimeVersion, versionLatest)
    {
        _normalizedDeployments = deploymentArchitectures;
        _resolver = new SearchPathList(normalizedDeployments);
    }

    public override string GetFrameworkName() => _resolver.FirstPath;

    /// <summary>
    /// Probes for the architecture of the current process.
    /// </summary>
    public override string Resolve(string? path) => ResolveFor(path, RuntimeInformation.ProcessArchitecture);

    /// <summary>
    /// Probing order: the architecture subfolder, then the plain path, then the Owner's result. If
    /// nothing exists, the plain resolved path is returned anyway, so callers get a path even when
    /// no file is there.
    /// </summary>
    public override string ResolveFor(string? path, Architecture? clientArchitecture)
    {
        // The architecture variant is tried only for a non-empty relative path with a known client
        // architecture.
        if (clientArchitecture != null &&
            !string.IsNullOrEmpty(path) &&
            !Path.IsPathRooted(path))
        {
            var delpoymentArchitecture = GetArchitectureFolder(clientArchitecture.Value);
            // GetArchitectureFolder returns null for architectures it does not map, such as Arm64,
            // and then this step is skipped.
            if (delpoymentArchitecture != null)
            {
                var index = PathHelpers.FindSeparatorIndex(_normalizedDeployments, path);
                if (index != null)
                {
                    // The architecture folder is inserted at the index that FindSeparatorIndex
                    // found. The combined path is then resolved through the search path list.
                    var altProbingPath2 = ResolveReference(FileSystem.InsertSubpath(path, index.Value, delpoymentArchitecture));
                    if (PathPolyfills.Exists(altProbingPath2))
                        return altProbingPath2;
                }
            }
        }

        var altProbingPath = ResolveReference(path);
        if (PathPolyfills.Exists(altProbingPath))
            return altProbingPath;

        var baseProbing = Owner;
        if (baseProbing != null)
        {
            var basePath = baseProbing.ResolveFor(path, clientArchitecture);
            // The Owner's path is used when it exists, or when IsInTarget accepts the original
            // path for that owner. Otherwise the local candidate is kept.
            if (PathPolyfills.Exists(basePath) ||
                RuntimeTarget.IsInTarget(path, baseProbing, clientArchitecture, ResolveReference))
            {
                return basePath;
            }
        }

        return altProbingPath;
    }

    /// <summary>
    /// Folder names for the x86, x64 and Arm architectures. Derived classes can override this to
    /// map others.
    /// </summary>
    protected virtual string? GetArchitectureFolder(Architecture a)
    {
        return a switch
        {
            Architecture.X86 => @"x86",
            Architecture.X64 => @"x64",
            Architecture.Arm => @"arm",
            _ => null,
        };
    }

    public override object? Tag => Owner?.Tag;

    string ResolveReference(string? path) => _resolver.ResolvePath(path);
}

static class BuildEnvironment
{
    /// <summary>
    /// True only when all three environment variables are set to non-blank values.
    /// </summary>
    public static bool HasRequiredEnvironment() =>
        !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(StringTable4.Get(-661653369))) &&
        !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(StringTable4.Get(-662094623))) &&
        !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable(StringTable4.Get(-662446101)));
}

[Export]
[Export(typeof(ConfigBuilder))]
[Export(typeof(IReportSink))]
sealed partial class ExportedItemFinder : IReportSink, ConfigBuilder
{
    /// <summary>
    /// Array snapshot of rules used by ScanText. Any change to rules sets it to null, and ScanText
    /// then rebuilds it.
    /// </summary>
    RouteRule[]? compiledRules;
    [Import]
    Lazy<ExportProvider3> lazySettings;
    [Import]
    LogSink2 host;
    [Import]
    EventBus context;
    [Import]
    Lazy<ProviderService> lazyProvider;
    [Import]
    Lazy<IRandomSource2> lazyFactory;
    int generation;
    readonly IEnumerable<Lazy<ConfigEntry3>> lazyExports;
    List<RouteRule> rules = new List<RouteRule>();
    Queue<Action> pendingActions = new Queue<Action>();
    /// <summary>
    /// NextId increments before it returns, so the first call returns 100010.
    /// </summary>
    int nextId = 100009;

    /// <summary>
    /// The handler is checked before the pattern is parsed. The parser supplies the template, the
    /// regex body, an optional label used as a prefilter, and the rule mode.
    /// </summary>
    public void AddRule(string pattern, Action<MatchContext> handler)
    {
        if (handler == null)
            throw new ArgumentNullException();

        var parser = new TemplateParser();
        parser.Parse(pattern);

        var rule = new RouteRule();
        rule.SetTemplate(parser.GetTitle());
        rule.SetMatcher(new Regex(parser.GetContent(), RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant));
        rule.SetLabel(parser.GetAuthor());
        rule.SetHandler(handler);
        rule.SetPolicy(parser.GetMode());

        rules.Add(rule);
        compiledRules = null;
    }

    public bool HasRules() => rules.Count != 0;

    /// <summary>
    /// Handlers are not called here. Each match adds a closure to pendingActions, and DrainActions
    /// runs them later. Enumeration stays safe because foreach keeps the array it started with even
    /// when a Once rule is removed.
    /// </summary>
    public void ScanText(string text, TermNameSource source)
    {
        if (compiledRules == null)
            compiledRules = rules.ToArray();

        foreach (var rule in compiledRules)
        {
            var label = rule.Label;
            // A rule with a label is matched only when the text contains that label (ordinal),
            // which avoids running the regex on text that cannot match.
            if (label == null || StringPolyfills.Contains(text, label, StringComparison.Ordinal))
            {
                foreach (Match match in rule.Matcher.Matches(text))
                {
                    var matchContext = new MatchContext(match, source);
                    pendingActions.Enqueue(() => rule.Handler(matchContext));
                    // A Once rule queues only its first match and is then removed from rules for
                    // later scans.
                    if (rule.Policy == RuleMode.Once)
                    {
                        rules.Remove(rule);
                        compiledRules = null;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs queued handlers in FIFO order. The count is checked again on each pass, so actions
    /// queued during draining also run.
    /// </summary>
    public void DrainActions()
    {
        while (pendingActions.Count != 0)
            pendingActions.Dequeue()();
    }

    /// <summary>
    /// A null builder is replaced with a new one, so the index is always set before AddPayload.
    /// </summary>
    public void AddRuleByIndex(int index, PayloadBuilder? builder = null)
    {
        if (builder == null)
            builder = new PayloadBuilder();
        builder.SetIndex(index);
        AddPayload(builder);
    }

    /// <summary>
    /// Interlocked keeps IDs unique when several threads call this at once.
    /// </summary>
    public int NextId() => Interlocked.Increment(ref nextId);

    void IReportSink.ReportItem(IKeyValueWriter writer)
    {
        writer.Write(StringTable4.Get(-662234167), generation.ToString(), 1000);
    }

    public bool Matches2(SymbolNode3 symbol)
    {
        var analyzer = new UsageAnalyzer(this);
        analyzer.SetTarget(symbol);
        analyzer.Refresh();
        return analyzer.IsEnabled();
    }

    /// <summary>
    /// Entries are filled from the exported values only when the settings have none, so existing
    /// entries are kept. Select is deferred, so each Lazy value is created when the entries are
    /// enumerated.
    /// </summary>
    public IResettable BindExports(SettingsHolder settings)
    {
        if (settings.GetEntries() == null)
            settings.SetEntries(Exports.Select(x => x.Value));
        return new ConditionalCache(settings);
    }

    [ImportMany]
    public required IEnumerable<Lazy<ConfigEntry3>> Exports
    {
        private get => lazyExports;
        init => lazyExports = value;
    }

    public ScanSession CreateSession(IResettable cache, SymbolNode3 symbol)
    {
        if (cache == null)
            throw new ArgumentNullException(StringTable4.Get(-662234137));
        if (symbol == null)
            throw new ArgumentNullException(StringTable4.Get(-662234116));
        return new ComponentCache(cache, symbol);
    }

    /// <summary>
    /// Keeps only bit 2 of the flags. For example, flags 3 gives 2 and flags 5 gives 0.
    /// </summary>
    internal static Priority2 GetFlags(CacheItem item) => (Priority2)((int)item.Flags & 2);

    sealed class ScanWorker : ItemContext
    {
        readonly PayloadBuilder options;
        readonly IScanSink sink;
        [Import]
        IParallelConfig reader;
        [Import]
        Reporter tokenizer;
        [Import]
        IssueReporter parser;
        [Import]
        AssemblyHost formatter;
        [Import]
        ExclusionCheck writer;
        [Import]
        ILicenseWriter scheduler;
        [Import]
        ConfigSource4 registry;
        [Import]
        ConfigBuilder ruleSource;
        CacheItem[] fields;
        readonly int limit;
        volatile bool isCancelled;
        int position;
        readonly bool isRecursive;
        /// <summary>
        /// Ordinal comparison, so strings that differ only in case are counted as different
        /// entries.
        /// </summary>
        ConcurrentHashSet<string> seen = new ConcurrentHashSet<string>(StringComparer.Ordinal);

        /// <summary>
        /// Static, so one activity source is shared by every ScanWorker.
        /// </summary>
        static readonly ActivitySource tracer = new ActivitySource(StringTable4.Get(-662234413));
    }
}

readonly struct ErrorCode2 : IEquatable<ErrorCode2>
{
    readonly int _value;

    /// <summary>
    /// The value is checked with RangeValidator before it is stored, and out-of-range values are
    /// passed to ThrowOutOfRange.
    /// </summary>
    ErrorCode2(int value)
    {
        if (!RangeValidator.IsInRange(value))
            ErrorThrower.ThrowOutOfRange(ErrorCode.Finder, value);
        _value = value;
    }

    internal static ErrorCode2 FromInt(int value) => new ErrorCode2(value);

    /// <summary>
    /// Tag 53 marks the payload as an ErrorCode2. The explicit conversion back checks the same tag.
    /// </summary>
    public static implicit operator PackedCode2(ErrorCode2 code) => new PackedCode2((byte)53, code._value);

    /// <summary>
    /// The code goes in the low bits under category 0x35000000, which is 53 in the top byte. For
    /// example, 7 becomes 0x35000007.
    /// </summary>
    public static implicit operator Token2(ErrorCode2 code) => new Token2((uint)(0x35000000L | code._value));

    /// <summary>
    /// A tag other than 53 makes the cast fail. The payload is then range-checked again by the
    /// constructor.
    /// </summary>
    public static explicit operator ErrorCode2(PackedCode2 code)
    {
        if (code.GetTag() != 53)
            ErrorThrower.ThrowInvalidCast();
        return new ErrorCode2(code.GetPayload());
    }

    public static explicit operator ErrorCode2(Token2 token)
    {
        // Only tokens in category 0x35000000 convert. The value still goes through the range
        // check.
        if (token.GetCategory() != 0x35000000u)
            ErrorThrower.ThrowInvalidCast();
        return new ErrorCode2(token.GetValue());
    }

    public bool IsZero() => GetCode() == 0;

    internal int GetCode() => _value;

    public static bool operator ==(ErrorCode2 a, ErrorCode2 b) => a._value == b._value;

    public static bool operator !=(ErrorCode2 a, ErrorCode2 b) => !(a._value == b._value);

    public override bool Equals(object? obj) => obj is ErrorCode2 other && other._value == _value;

    public bool Equals(ErrorCode2 other) => _value == other._value;

    public override int GetHashCode() => _value.GetHashCode();
}
