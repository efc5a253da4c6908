/*
 * Gathers facts about one project from three sources: explicit parameters, a one-time settings
 * read and a one-time project evaluation. Initialize must run first. It makes paths absolute,
 * reports a named project file that does not exist or a version that fails to parse, and records
 * per-parameter overrides. Settings getters call EnsureLoaded, which runs SettingsReader once
 * through the ApplySettings callback. Reference getters call LoadReferences, which runs a
 * ProjectEvaluator once, and project-file getters evaluate a ProjectFile once. Where an override
 * field is non-null, it wins over the loaded value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

using Talrono.FX;
using Talrono.FX.Linq;

/// <summary>
/// Provides information about the project being processed.
/// </summary>
[Export(typeof(IRecord2))]
[Export]
internal sealed partial class ProjectInfo : IRecord2
{
    [Import]
    private ICompositionService compositionService;

    [Import]
    private IReportingService reporter;

    private string configuration;
    private string sourceFile;
    private string resolvedProjectFile;
    private Version requiredVersion;
    private string projectPath;
    private string buildDirectory;
    private string targetDirectory;
    private string workingDirectory;
    private string packageDirectory;
    private bool force;
    /// <summary>
    /// Nullable overrides read from parameters in Initialize; null means the value read from
    /// settings is used instead.
    /// </summary>
    private bool? statusOverride;
    private string statusTextOverride;
    private bool? statusFlagOverride;
    private bool status;
    private string statusText;
    private bool statusFlag;
    private bool? detailsFlagOverride;
    private string detailsPathOverride;
    private string detailsTextOverride;
    private string descriptionOverride;
    private bool detailsFlag;
    private string detailsPath;
    private string detailsText;
    private string description;
    /// <summary>
    /// Set only after SettingsReader.Create returns, so a throwing read is retried on the next
    /// call.
    /// </summary>
    private bool settingsLoaded;
    private string loadedPath;
    private bool isEnabled;
    private string versionString;
    private string informationalVersion;
    private Guid[] projectGuids;
    private string assemblyName;
    private Version minVersion;
    private Version maxVersion;
    private string targetPath;
    private string[] resolvedReferences;
    private string[] copyLocalFiles;
    private bool referencesLoaded;
    /// <summary>
    /// True when a resolved project file was named but not found; PrepareFallback then returns
    /// without marking the fallback prepared.
    /// </summary>
    private bool resolvedProjectFileMissing;
    private bool fallbackPrepared;
    private bool useFallback;
    private ProjectFile projectFile;
    private IReadOnlyList<AssemblyInfo> assemblies;
    private IReadOnlyList<string> messages;
    private string outputPathOverride;
    private string outputPath;
    /// <summary>
    /// Cached result of GetOutputAssembly, reset by Initialize and by ApplySettings so it is
    /// rebuilt from the current output path.
    /// </summary>
    private Optional<AssemblyReference> outputAssembly;
    private string configFile;
    private string manifestFile;

    [Import]
    private Lazy<IHostContext> hostContext;

    private string outputFileName;

    /// <summary>
    /// Must run before the other members. Working and package directories go through
    /// Path.GetFullPath, which throws on null or malformed input. Text values come from parameters,
    /// where empty strings are turned into null by NullIfEmpty.
    /// </summary>
    public void Initialize(string projectPath, string configuration, string workingDirectory, string packageDirectory, bool force, string sourceFile, FilteredKeyCollection parameters)
    {
        ProjectPath = projectPath;
        this.configuration = configuration;
        this.sourceFile = sourceFile;
        SetWorkingDirectory(Path.GetFullPath(workingDirectory));
        SetPackageDirectory(Path.GetFullPath(packageDirectory));
        SetForce(force);

        resolvedProjectFile = GuidListParser.NullIfEmpty(parameters.GetValue(StringTable4.GetString(-662467888)));
        if (resolvedProjectFile != null)
        {
            // A named file that does not exist is reported and dropped. resolvedProjectFileMissing
            // keeps the fact, so PrepareFallback later skips its setup.
            if (!File.Exists(resolvedProjectFile))
            {
                ((Reporter)reporter).ReportError(string.Format(StringTable4.GetString(-662447659), resolvedProjectFile));
                resolvedProjectFile = null;
                resolvedProjectFileMissing = true;
            }
            else
            {
                resolvedProjectFile = Path.GetFullPath(resolvedProjectFile);
            }
        }

        SetBuildDirectory(GuidListParser.NullIfEmpty(parameters.GetValue(StringTable4.GetString(-662447686))));
        outputPathOverride = GuidListParser.NullIfEmpty(parameters.GetValue(StringTable4.GetString(-662447548)));
        outputAssembly = default(Optional<AssemblyReference>);

        string versionText = GuidListParser.NullIfEmpty(parameters.GetValue(StringTable4.GetString(-662447515)));
        // Version.TryParse leaves requiredVersion null on failure, so an unparsable value is
        // reported and then acts as no version requirement.
        if (versionText != null && !Version.TryParse(versionText, out requiredVersion))
        {
            ((Reporter)reporter).ReportError(
                string.Format(StringTable4.GetString(-662447615), StringTable4.GetString(-662447515), versionText),
                StringTable4.GetString(-662447402));
        }

        SetTargetDirectory(GuidListParser.NullIfEmpty(parameters.GetValue(StringTable4.GetString(-662467502))));
        // Flags parse to nullable bools, so an absent flag leaves its override null. Path
        // overrides are passed through ResolvePath against ProjectPath, which is why ProjectPath
        // is set first.
        statusOverride = GuidListParser.TryParseFlag(GuidListParser.EmptyIfNull(parameters.GetValue(StringTable4.GetString(-662447392))));
        statusTextOverride = ResolvePath(GuidListParser.EmptyIfNull(parameters.GetValue(StringTable4.GetString(-662447476))));
        statusFlagOverride = GuidListParser.TryParseFlag(GuidListParser.EmptyIfNull(parameters.GetValue(StringTable4.GetString(-662447431))));
        detailsFlagOverride = GuidListParser.TryParseFlag(GuidListParser.EmptyIfNull(parameters.GetValue(StringTable4.GetString(-662447296))));
        detailsPathOverride = ResolvePath(GuidListParser.EmptyIfNull(parameters.GetValue(StringTable4.GetString(-662447261))));
        detailsTextOverride = GuidListParser.NullIfEmpty(parameters.GetValue(StringTable4.GetString(-662447357)));
        descriptionOverride = GuidListParser.NullIfEmpty(parameters.GetValue(StringTable4.GetString(-662447299)));

        // Runs last, after ProjectPath has been made absolute.
        ResolveProjectPath();
    }

    private string ResolvePath(string path)
    {
        return GuidListParser.ResolvePath(ProjectPath, path);
    }

    /// <summary>
    /// Applies only when the project path is not an existing file but is an existing directory, and
    /// both environment checks pass. The path is then replaced by the file ScalarOrDefault returns
    /// from the matching entries; if that is null, the path is left unchanged.
    /// </summary>
    private void ResolveProjectPath()
    {
        if (!string.IsNullOrWhiteSpace(projectPath) &&
            !File.Exists(projectPath) &&
            EnvironmentChecks.HasEnvironmentSetting() &&
            !BuildEnvironment.HasRequiredEnvironment() &&
            Directory.Exists(projectPath))
        {
            string file = Directory.EnumerateFiles(projectPath, StringTable4.GetString(-662447152)).ScalarOrDefault();
            if (file != null)
                projectPath = file;
        }
    }

    public string ProjectPath
    {
        get => projectPath;
        // Clears the cached config file so GetConfigFile searches again against the new path. Null
        // or empty input stores null; anything else is stored as an absolute path.
        set
        {
            configFile = null;

            if (string.IsNullOrEmpty(value))
            {
                projectPath = null;
                return;
            }

            projectPath = Path.GetFullPath(value);
        }
    }

    public string GetConfiguration() => configuration;

    public string GetSourceFile() => sourceFile;

    public string GetBuildDirectory() => buildDirectory;

    private void SetBuildDirectory(string value)
    {
        buildDirectory = value;
    }

    public string GetResolvedProjectFile() => resolvedProjectFile;

    public string GetTargetDirectory() => targetDirectory;

    private void SetTargetDirectory(string value)
    {
        targetDirectory = value;
    }

    public string GetWorkingDirectory() => workingDirectory;

    private void SetWorkingDirectory(string value)
    {
        workingDirectory = value;
    }

    public string GetPackageDirectory() => packageDirectory;

    private void SetPackageDirectory(string value)
    {
        packageDirectory = value;
    }

    public bool GetForce() => force;

    private void SetForce(bool value)
    {
        force = value;
    }

    /// <summary>
    /// Each output prefers its override. The lazy evaluation, and with it EnsureLoaded, runs only
    /// when an override is null; unresolved values default to false or null. Returns false only
    /// when settings were needed and EnsureLoaded returned null for lack of a project path. For
    /// example, if all three overrides are non-null, nothing is loaded and the result is true.
    /// </summary>
    public bool TryGetSettings(out bool enabled, out string path, out bool mandatory)
    {
        var settings = LazyEvaluation.Create<ProjectInfo>(EnsureLoaded);

        enabled = statusOverride ?? settings.Value?.status ?? false;
        path = Empty.NullifyWhiteSpace(statusTextOverride ?? settings.Value?.statusText);
        mandatory = statusFlagOverride ?? settings.Value?.statusFlag ?? false;

        return !settings.IsValueCreated || settings.Value != null;
    }

    /// <summary>
    /// Follows the same override-then-settings pattern and return rule as TryGetSettings, for the
    /// details values.
    /// </summary>
    public bool TryGetDetails(out bool enabled, out string path, out string text)
    {
        var settings = LazyEvaluation.Create<ProjectInfo>(EnsureLoaded);

        enabled = detailsFlagOverride ?? settings.Value?.detailsFlag ?? false;
        path = Empty.NullifyWhiteSpace(detailsPathOverride ?? settings.Value?.detailsPath);
        text = Empty.NullifyWhiteSpace(detailsTextOverride ?? settings.Value?.detailsText);

        return !settings.IsValueCreated || settings.Value != null;
    }

    /// <summary>
    /// The override skips loading; without one, the result is null when no project path is set.
    /// </summary>
    public string Description
    {
        get
        {
            if (descriptionOverride != null)
                return descriptionOverride;

            EnsureLoaded();
            return description;
        }
    }

    /// <summary>
    /// Callback passed to SettingsReader.Create that fills the settings-backed fields. Min or max
    /// version text that fails to parse leaves that field null. outputAssembly is reset so that a
    /// newly read output path is used.
    /// </summary>
    private void ApplySettings(SettingsReader reader)
    {
        reader.ReadStatus(out status, out statusText, out statusFlag);
        loadedPath = reader.ReadPath();
        targetPath = reader.ResolveDirectory();
        reader.ReadDetails(out detailsFlag, out detailsPath, out detailsText, out description);
        isEnabled = reader.ReadEnabled();
        reader.ReadCredentials(out versionString, out informationalVersion, out outputPath);
        outputAssembly = default(Optional<AssemblyReference>);
        projectGuids = reader.ReadGuids();

        string minVersionText, maxVersionText;
        reader.ReadOverrides(out assemblyName, out minVersionText, out maxVersionText);
        Version.TryParse(minVersionText, out minVersion);
        Version.TryParse(maxVersionText, out maxVersion);

        outputFileName = reader.ReadTrimmedName();
    }

    /// <summary>
    /// Returns this once loaded. When no project path is set, it returns null without setting the
    /// flag, so a call made after ProjectPath is assigned can still load.
    /// </summary>
    private ProjectInfo EnsureLoaded()
    {
        if (settingsLoaded)
            return this;

        if (string.IsNullOrEmpty(projectPath))
            return null;

        SettingsReader.Create(compositionService, ApplySettings, projectPath, resolvedProjectFile, configuration, sourceFile, requiredVersion);
        settingsLoaded = true;
        return this;
    }

    public string GetLoadedPath()
    {
        EnsureLoaded();
        return loadedPath;
    }

    public string GetTargetPath()
    {
        EnsureLoaded();
        return targetPath;
    }

    public string[] GetResolvedReferences()
    {
        LoadReferences();
        return resolvedReferences;
    }

    public string[] GetCopyLocalFiles()
    {
        LoadReferences();
        return copyLocalFiles;
    }

    /// <summary>
    /// Runs the evaluator once with the inputs captured in Initialize. It keeps the references, the
    /// copy-local files, the messages and the assembly names parsed and filtered by
    /// IsKnownIdentity. If evaluation throws, referencesLoaded stays false and the next call tries
    /// again.
    /// </summary>
    private void LoadReferences()
    {
        if (referencesLoaded)
            return;

        PrepareFallback();

        using (var evaluator = new ProjectEvaluator())
        {
            // Imports are satisfied before the evaluator is configured and run.
            compositionService.SatisfyImportsOnce(evaluator);
            evaluator.SetProjectPath(projectPath);
            evaluator.SetConfiguration(configuration);
            evaluator.SetSourceFile(sourceFile);
            evaluator.SetProjectFile(resolvedProjectFile);
            evaluator.SetRequiredVersion(requiredVersion);
            evaluator.SetResolveReferences(true);
            evaluator.SetUseFallback(useFallback);
            evaluator.SetIncludeDependencies(true);
            evaluator.SetIncludeSatellites(true);
            evaluator.Evaluate();

            resolvedReferences = evaluator.GetResolvedReferences();
            copyLocalFiles = evaluator.GetCopyLocalFiles();
            assemblies = evaluator.GetAssemblyNames()
                .Select<string, AssemblyIdentity5>(AssemblyIdentity5.Parse)
                .Where<AssemblyIdentity5>(IsKnownIdentity)
                .ToArray();
            messages = evaluator.Messages;
        }

        referencesLoaded = true;
    }

    /// <summary>
    /// Marks the fallback prepared only when no resolved project file was given, none was reported
    /// missing, and the path, configuration and source file are all non-empty. In every other case,
    /// it returns leaving useFallback and fallbackPrepared unchanged.
    /// </summary>
    private void PrepareFallback()
    {
        if (!string.IsNullOrEmpty(resolvedProjectFile))
            return;

        if (fallbackPrepared)
            return;

        if (resolvedProjectFileMissing)
            return;

        if (string.IsNullOrEmpty(projectPath) || string.IsNullOrEmpty(configuration) || string.IsNullOrEmpty(sourceFile))
            return;

        useFallback = false;
        fallbackPrepared = true;
    }

    /// <summary>
    /// Returns false, not null, when the project file cannot be loaded; GetIsValid returns null in
    /// the same case.
    /// </summary>
    public bool? IsLibrary()
    {
        ProjectFile project = LoadProjectFile();
        if (project == null)
            return false;

        return project.GetOutputType() == OutputType.Library;
    }

    /// <summary>
    /// Caches only a file that loaded and evaluated. Any exception returns null and leaves the
    /// cache empty, so each later call retries the load.
    /// </summary>
    private ProjectFile LoadProjectFile()
    {
        if (projectFile != null)
            return projectFile;

        if (string.IsNullOrEmpty(projectPath))
            return null;

        try
        {
            var file = new ProjectFile();
            compositionService.SatisfyImportsOnce(file);
            file.Load(projectPath);
            file.Evaluate();
            projectFile = file;
        }
        catch (Exception)
        {
            return null;
        }

        return projectFile;
    }

    public bool? GetIsValid()
    {
        ProjectFile project = LoadProjectFile();
        if (project == null)
            return null;

        return project.IsValid();
    }

    public string GetProjectName()
    {
        ProjectFile project = LoadProjectFile();
        if (project == null)
            return null;

        return project.GetName();
    }

    /// <summary>
    /// A failure in LoadReferences yields an empty sequence. Exceptions for which
    /// IsControlFlowException is true still propagate.
    /// </summary>
    public IEnumerable<AssemblyInfo> GetAssemblies()
    {
        try
        {
            LoadReferences();
            return assemblies;
        }
        catch (Exception ex) when (!ex.IsControlFlowException())
        {
            return Array.Empty<AssemblyInfo>();
        }
    }

    /// <summary>
    /// Unlike GetAssemblies, a failure here returns null rather than an empty sequence.
    /// </summary>
    public IEnumerable<string> GetMessages()
    {
        try
        {
            LoadReferences();
            return messages;
        }
        catch (Exception ex) when (!ex.IsControlFlowException())
        {
            return null;
        }
    }

    public bool GetIsEnabled()
    {
        EnsureLoaded();
        return isEnabled;
    }

    public string GetVersionString()
    {
        EnsureLoaded();
        return versionString;
    }

    public string GetInformationalVersion()
    {
        EnsureLoaded();
        return informationalVersion;
    }

    /// <summary>
    /// The parameter override wins and avoids loading settings.
    /// </summary>
    public string GetOutputPath()
    {
        if (outputPathOverride != null)
            return outputPathOverride;

        EnsureLoaded();
        return outputPath;
    }

    /// <summary>
    /// Built once from GetOutputPath and reused until Initialize or ApplySettings resets it.
    /// </summary>
    public AssemblyReference GetOutputAssembly()
    {
        if (!outputAssembly.HasValue)
            outputAssembly = new Optional<AssemblyReference>(AssemblyReference.FromFile(GetOutputPath(), StringTable4.GetString(-662447134)));

        return outputAssembly.Value;
    }

    /// <summary>
    /// Returns an empty array rather than null when no GUIDs were read.
    /// </summary>
    public Guid[] GetProjectGuids()
    {
        EnsureLoaded();
        return projectGuids ?? Array.Empty<Guid>();
    }

    public string GetAssemblyName()
    {
        EnsureLoaded();
        return assemblyName;
    }

    public Version GetMinVersion()
    {
        EnsureLoaded();
        return minVersion;
    }

    public Version GetMaxVersion()
    {
        EnsureLoaded();
        return maxVersion;
    }

    /// <summary>
    /// A failed search is cached as an empty string so it is not repeated, and that cached value
    /// passes through Empty.Nullify on return. Setting ProjectPath clears the cache.
    /// </summary>
    public string GetConfigFile()
    {
        if (configFile == null)
            configFile = FindConfigFile() ?? string.Empty;

        return Empty.Nullify(configFile);
    }

    /// <summary>
    /// Tries the project path with its extension changed first, then a fixed file name in the
    /// project's directory. Returns null if neither exists or no path is set.
    /// </summary>
    private string FindConfigFile()
    {
        string path = ProjectPath;
        if (!string.IsNullOrEmpty(path))
        {
            string file = Path.ChangeExtension(path, StringTable4.GetString(-662447110));
            if (File.Exists(file))
                return file;

            file = Path.Combine(Path.GetDirectoryName(path), StringTable4.GetString(-662442347));
            if (File.Exists(file))
                return file;
        }

        return null;
    }

    /// <summary>
    /// Uses the same empty-string caching as GetConfigFile. SetManifestFile replaces the cached
    /// value, and setting it to null forces a new search on the next call.
    /// </summary>
    public string GetManifestFile()
    {
        if (manifestFile == null)
            manifestFile = FindManifestFile() ?? string.Empty;

        return Empty.Nullify(manifestFile);
    }

    public void SetManifestFile(string value)
    {
        manifestFile = value;
    }

    /// <summary>
    /// Lookup order: a non-blank host setting, then a file beside the config file with a changed
    /// extension. A fixed name under the target path is tried only when there is no config file.
    /// When a config file exists but its sibling does not, the result is null without the target
    /// path being checked.
    /// </summary>
    private string FindManifestFile()
    {
        string setting = ((ISettingsSource)hostContext.Value).GetValue(StringTable4.GetString(-662447218));
        if (!string.IsNullOrWhiteSpace(setting))
            return setting;

        string config = GetConfigFile();
        if (config != null)
        {
            string file = Path.ChangeExtension(config, StringTable4.GetString(-662447188));
            if (File.Exists(file))
                return file;
        }
        else
        {
            string directory = GetTargetPath();
            if (!string.IsNullOrEmpty(directory))
            {
                string file = Path.Combine(directory, StringTable4.GetString(-662447181));
                if (File.Exists(file))
                    return file;
            }
        }

        return null;
    }

    public string GetOutputFileName()
    {
        EnsureLoaded();
        return outputFileName;
    }
}
