/*
 * Builds a command line for a project build tool, runs it as a child process, and works out which
 * tools version a project needs. Run checks its inputs, derives the project's tools and SDK
 * versions through GetToolsVersion, and locates or validates the tool executable. It then reads
 * the executable's file version and appends arguments in a fixed order, several of them gated on
 * that file version. For older tools, restore handling may launch a separate Run before the main
 * one. Build, Rebuild and Clean only set targets, configuration and platform. The version helpers
 * map project files, their schema and their target frameworks onto tools versions, keeping the
 * highest candidate.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Talrono.FX;
using Talrono.FX.Diagnostics;
using Talrono.FX.Linq;
using Talrono.FX.Math;
using Microsoft.Win32;

internal static partial class ProjectFileLocator2
{
    /// <summary>
    /// Throws ConfigException when the project or an explicitly given tool file is missing. Throws
    /// ArgumentOutOfRangeException for a negative MaxCpuCount, and NotSupportedException when more
    /// than one CPU is requested from a tool below FrameworkVersions2.Version35.
    /// </summary>
    public static void Run(string projectPath, BuildOptions options)
    {
        ExceptionPolyfills.ThrowIfNull(projectPath, StringTable4.Get(-661682376));
        ExceptionPolyfills.ThrowIfNull(options, StringTable4.Get(-662112673));

        if (!File.Exists(projectPath))
            throw new ConfigException(string.Format(StringTable4.Get(-661682231), projectPath));

        string? toolPath = options.ToolPath;

        // The project's tools version is normalized against its SDK version before it is used to
        // find the tool and choose version arguments.
        var projectVersion = GetToolsVersion(projectPath, null, out var sdkVersion);
        projectVersion = PathValidator.NormalizeToolsVersion(projectVersion, sdkVersion);

        if (toolPath == null)
            toolPath = PathValidator.FindToolPath(projectVersion, sdkVersion, out _);
        else if (!File.Exists(toolPath))
            throw new ConfigException(string.Format(StringTable4.Get(-661682184), toolPath));

        // The version gates below compare against the executable's four-part file version, not
        // against the project's tools version.
        var toolVersion = GetFileVersion(FileVersionInfo.GetVersionInfo(toolPath));

        var commandLine = new CommandLineBuilder();
        commandLine.AppendFileName(projectPath);

        // For older tools this may run a whole separate process before the rest of this command
        // line is built; see AppendRestoreArguments.
        if (options.Restore)
            AppendRestoreArguments(commandLine, toolPath, toolVersion, projectPath, options);

        var targets = options.Targets;
        if (targets != null && targets.Length != 0)
            commandLine.AppendArgument(StringTable4.Get(-661682264) + string.Join(StringTable4.Get(-662467079), targets));

        var nodeReuse = options.NodeReuse;
        if (nodeReuse.HasValue)
            CommandLineBuilderExtensions.AppendSwitch(commandLine, StringTable4.Get(-661682266), nodeReuse.Value);

        var configuration = options.Configuration;
        if (configuration != null)
            CommandLineBuilderExtensions.AppendNamedArgument(commandLine, StringTable4.Get(-662045156), configuration);

        var platform = options.Platform;
        if (platform != null)
            CommandLineBuilderExtensions.AppendNamedArgument(commandLine, StringTable4.Get(-662045152), platform);

        if (!options.UseSharedCompilation)
            CommandLineBuilderExtensions.AppendSwitch(commandLine, StringTable4.Get(-661980503), false);

        AppendVersionArguments(commandLine, toolPath, toolVersion, projectVersion, sdkVersion, options, out var visualStudioVersion);

        // A property under the same key that AppendVersionArguments uses overrides the derived
        // visualStudioVersion, so the environment entry below matches what the caller passed.
        // Version.Parse throws if that value is not a valid version.
        var properties = options.Properties;
        if (properties != null)
        {
            AppendProperties(commandLine, properties);

            var value = properties[StringTable4.Get(-662446101)];
            if (value != null)
                visualStudioVersion = Version.Parse(value);
        }

        // MaxCpuCount is nullable, and null skips both checks. Zero becomes null (no count) on
        // Version40 tools and above, but 1 on older tools. For example, 0 with a Version35 tool
        // formats the argument with 1.
        var maxCpuCount = options.MaxCpuCount;
        if (maxCpuCount < 0)
            throw new ArgumentOutOfRangeException(StringTable4.Get(-661682249), StringTable4.Get(-661653428));

        if (maxCpuCount == 0)
            maxCpuCount = toolVersion >= FrameworkVersions2.Version40 ? null : 1;

        // Tools below Version35 get no CPU argument at all; for them only a count above one is
        // rejected, while null or one passes.
        if (toolVersion >= FrameworkVersions2.Version35)
        {
            if (!maxCpuCount.HasValue)
                commandLine.AppendArgument(StringTable4.Get(-661653402));
            else
                commandLine.AppendArgument(string.Format(CultureInfo.InvariantCulture, StringTable4.Get(-661653379), maxCpuCount));
        }
        else if (maxCpuCount > 1)
        {
            throw new NotSupportedException(StringTable4.Get(-661653496));
        }

        if (!options.ShowLogo)
            commandLine.AppendArgument(StringTable4.Get(-661653311));

        AppendDefaultArguments(commandLine);

        if (options.LogFile != null)
        {
            commandLine
                .AppendArgument(StringTable4.Get(-661653295))
                .AppendArgument(string.Format(CultureInfo.InvariantCulture, StringTable4.Get(-661653265), options.LogFile));
        }

        // Two variables are blanked for the child, and visualStudioVersion is passed as
        // major.minor, e.g. 16.0, or as null when there is none. StringDictionary keys are
        // case-insensitive, so caller entries in the loop below replace these under any casing.
        var environmentVariables = new StringDictionary
        {
            [StringTable4.Get(-662094623)] = null,
            [StringTable4.Get(-661653369)] = null,
            [StringTable4.Get(-662446101)] = visualStudioVersion?.ToString(2)
        };

        if (options.EnvironmentVariables != null)
        {
            foreach (DictionaryEntry entry in options.EnvironmentVariables)
                environmentVariables[(string)entry.Key] = (string?)entry.Value;
        }

        ProcessRunner.Run(toolPath, commandLine.ToString(), true, TextWriter.Null, environmentVariables);
    }

    private static void AppendDefaultArguments(CommandLineBuilder commandLine)
    {
        commandLine
            .AppendArgument(StringTable4.Get(-661653335))
            .AppendArgument(StringTable4.Get(-661653317));
    }

    private static void AppendProperties(CommandLineBuilder commandLine, StringDictionary properties)
    {
        foreach (DictionaryEntry entry in properties)
            CommandLineBuilderExtensions.AppendNamedArgument(commandLine, (string)entry.Key, (string)entry.Value);
    }

    private static Version GetFileVersion(FileVersionInfo info)
    {
        return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
    }

    /// <summary>
    /// Does nothing for tools older than 15.1.1012.6693. When the targets lack the name at key
    /// -661653171 (compared case-insensitively), tools at or above Version160 get one extra
    /// argument. Older tools instead get a separate Run with that name as the only target, the same
    /// tool path and copies of configuration, platform, properties, environment and CPU count,
    /// after which this method returns. In that nested Run the target is present, so this branch is
    /// not taken again.
    /// </summary>
    private static void AppendRestoreArguments(CommandLineBuilder commandLine, string toolPath, Version toolVersion, string projectPath, BuildOptions options)
    {
        if (toolVersion < new Version(15, 1, 1012, 6693))
            return;

        var targets = options.Targets;
        bool restoreTargetMissing =
            targets == null ||
            !targets.Contains(StringTable4.Get(-661653171), StringComparer.OrdinalIgnoreCase);

        if (restoreTargetMissing)
        {
            if (toolVersion >= FrameworkVersions2.Version160)
            {
                commandLine.AppendArgument(StringTable4.Get(-661653153));
            }
            else
            {
                var restoreOptions = new BuildOptions
                {
                    Targets = new[] { StringTable4.Get(-661653171) },
                    ToolPath = toolPath,
                    Configuration = options.Configuration,
                    Platform = options.Platform,
                    Properties = options.Properties,
                    EnvironmentVariables = options.EnvironmentVariables,
                    MaxCpuCount = options.MaxCpuCount
                };
                Run(projectPath, restoreOptions);
                return;
            }
        }

        // From 16.5 on, the switch at key -661980791 is appended as true unless Properties already
        // holds that key (case-insensitively), so a caller's own property takes its place.
        bool appendSwitch;
        if (toolVersion >= new Version(16, 5))
        {
            var properties = options.Properties;
            appendSwitch = properties == null || !properties.ContainsKey(StringTable4.Get(-661980791));
        }
        else
        {
            appendSwitch = false;
        }

        if (appendSwitch)
            CommandLineBuilderExtensions.AppendSwitch(commandLine, StringTable4.Get(-661980791), true);
    }

    /// <summary>
    /// visualStudioVersion stays null unless the project's tools version is 12.0 or higher; then it
    /// keeps only the major part (e.g. 14.3 gives 14.0) and is also appended as a version argument.
    /// </summary>
    private static void AppendVersionArguments(
        CommandLineBuilder commandLine,
        string toolPath,
        Version toolVersion,
        Version projectVersion,
        Version? sdkVersion,
        BuildOptions options,
        out Version? visualStudioVersion)
    {
        visualStudioVersion = null;

        // Only tools with major version 4 get the SDK path, and only when FindSdkDirectory returns
        // one.
        if (toolVersion.Major == 4)
            AppendSdkPath(commandLine);

        if (projectVersion >= new Version(12, 0))
        {
            visualStudioVersion = new Version(projectVersion.Major, 0);
            CommandLineBuilderExtensions.AppendVersionArgument(commandLine, StringTable4.Get(-662446101), visualStudioVersion);
        }

        if (toolVersion >= FrameworkVersions2.Version160)
        {
            var targets = options.Targets;
            // Unlike the check in AppendRestoreArguments, this match is ordinal and
            // case-sensitive, and it needs the key -661653171 target to be the only target.
            bool restoreOnly =
                targets != null &&
                targets.SequenceEqual(new SingletonList<string>(StringTable4.Get(-661653171)), StringComparer.Ordinal);

            if (restoreOnly)
                CommandLineBuilderExtensions.AppendNamedArgument(commandLine, StringTable4.Get(-661653144), StringTable4.Get(-662158153));
        }
    }

    private static void AppendSdkPath(CommandLineBuilder commandLine)
    {
        string? path = FindSdkDirectory();
        if (path != null)
            CommandLineBuilderExtensions.AppendNamedArgument(commandLine, StringTable4.Get(-661653129), path);
    }

    /// <summary>
    /// A directory qualifies only when the marker file at key -661653222 exists inside it; null,
    /// empty or whitespace paths are rejected without touching the disk.
    /// </summary>
    private static bool IsSdkDirectory(string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
            return false;

        return File.Exists(Path.Combine(path, StringTable4.Get(-661653222)));
    }

    /// <summary>
    /// Returns null on any platform other than Windows. When the 32-bit registry view's subkey
    /// already names a directory holding the marker file, it also returns null, so no argument is
    /// appended. Otherwise it tries a folder under ProgramFilesX86, and a 64-bit process prefers
    /// that folder's subfolder when the subfolder also holds the marker file.
    /// </summary>
    private static string? FindSdkDirectory()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            {
                using (var key = baseKey.OpenSubKey(StringTable4.Get(-661653227)))
                {
                    if (key != null && IsSdkDirectory(key.GetValue(StringTable4.Get(-661952127)) as string))
                        return null;
                }

                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), StringTable4.Get(-661653021));
                if (IsSdkDirectory(path))
                {
                    string? path64 = null;
                    if (Environment.Is64BitProcess)
                        path64 = Path.Combine(path, StringTable4.Get(-661653116));

                    if (path64 != null && IsSdkDirectory(path64))
                        path = path64;

                    return path;
                }
            }
        }

        return null;
    }

    public static void Build(string projectPath, string configuration, string platform)
    {
        var options = new BuildOptions
        {
            Configuration = configuration,
            Platform = platform,
            Targets = new[] { StringTable4.Get(-661979919) }
        };
        Run(projectPath, options);
    }

    /// <summary>
    /// Targets run in the given order: first the one Clean uses, then the one Build uses.
    /// </summary>
    public static void Rebuild(string projectPath, string configuration, string platform)
    {
        var options = new BuildOptions
        {
            Configuration = configuration,
            Platform = platform,
            Targets = new[] { StringTable4.Get(-661653102), StringTable4.Get(-661979919) }
        };
        Run(projectPath, options);
    }

    public static void Clean(string projectPath, string configuration, string platform)
    {
        var options = new BuildOptions
        {
            Configuration = configuration,
            Platform = platform,
            Targets = new[] { StringTable4.Get(-661653102) }
        };
        Run(projectPath, options);
    }

    /// <summary>
    /// Returns null when EnumerateAncestorFiles yields nothing.
    /// </summary>
    private static string? FindAncestorFile(string path)
    {
        return EnumerateAncestorFiles(path).FirstOrDefault();
    }

    /// <summary>
    /// When no toolsVersion is given and the path ends with VersionDetection's marker, the versions
    /// are read from the file itself. Otherwise they come from the scope's delegates. A null tools
    /// version becomes a ConfigException, but sdkVersion may stay null.
    /// </summary>
    public static Version GetToolsVersion(string projectPath, string? toolsVersion, out Version? sdkVersion)
    {
        var scope = new ToolsVersionScope
        {
            ToolsVersion = toolsVersion,
            ProjectPath = projectPath
        };

        ExceptionPolyfills.ThrowIfNull(scope.ProjectPath, StringTable4.Get(-661682410));

        Version? version;
        if (scope.ToolsVersion == null && VersionDetection.EndsWithMarker(scope.ProjectPath.AsSpan()))
            (version, sdkVersion) = GetVersionsFromFile(scope.ProjectPath, true);
        else
            (version, sdkVersion) = CombineVersions(scope.GetVersions, scope.GetProjectVersion);

        if (version == null)
            throw new ConfigException(StringTable4.Get(-661653074));

        return version;
    }

    public static Version GetToolsVersion(string projectPath)
    {
        return GetToolsVersion(projectPath, null, out _);
    }

    /// <summary>
    /// When the primary tools version is 14.0 or higher, each primary value is combined with the
    /// fallback through MathEx.Max. When it is lower, or null (Version comparison treats null as
    /// lowest), a non-null fallback replaces both values. For example, primary (12.0, 12.0) with
    /// fallback 15.0 gives (15.0, 15.0), and a null fallback keeps (12.0, 12.0).
    /// </summary>
    private static (Version?, Version?) CombineVersions(Func<(Version?, Version?)>? primary, Func<Version?>? fallback)
    {
        (Version?, Version?) versions = primary != null ? primary() : (null, null);

        if (versions.Item1 >= new Version(14, 0))
        {
            var detected = fallback?.Invoke();
            return (MathEx.Max(versions.Item1, detected), MathEx.Max(versions.Item2, detected));
        }

        var version = fallback?.Invoke();
        return (version ?? versions.Item1, version ?? versions.Item2);
    }

    /// <summary>
    /// Returns null when there is no root, or when the schema is neither classic nor SDK. A classic
    /// project uses its root attribute if that parses, else 4.0; an SDK project starts at 15.0. The
    /// version is raised to 15.0 when a matching child element exists, to 16.0 for the named SDK,
    /// then to its target frameworks' highest need. For example, a classic project with no
    /// attribute but a matching element yields 15.0.
    /// </summary>
    private static Version? GetProjectToolsVersion(string path)
    {
        var scope = new ProjectNamespaceScope();

        var location = TargetFactory.Create(path);
        var document = location.Document;
        if (document.Root == null)
            return null;

        // Assigned before the query below, which builds element names from it.
        scope.Namespace = location.Namespace;
        var schema = location.Schema;

        Version? version = null;
        if (schema == SchemaVersion.Classic)
        {
            var attribute = document.Root.Attribute(StringTable4.Get(-662439949));
            if (attribute != null && Version.TryParse(attribute.Value, out var parsedVersion))
                version = parsedVersion;
        }

        if (version == null)
        {
            if (schema == SchemaVersion.Classic)
                version = new Version(4, 0);
            else if (schema == SchemaVersion.Sdk)
                version = new Version(15, 0);
        }

        if (version == null)
            return null;

        if (version < new Version(15, 0) &&
            document.Root
            .Elements(scope.Namespace + StringTable4.Get(-662443691))
            .SelectMany<XElement, XElement>(scope.GetChildElements)
            .Any(scope.IsMatchingElement))
        {
            version = new Version(15, 0);
        }

        if (version < new Version(16, 0) &&
            string.Equals(location.Sdk, StringTable4.Get(-661652908), StringComparison.OrdinalIgnoreCase))
        {
            version = new Version(16, 0);
        }

        var frameworkVersion = location.TargetFrameworks.Select(SelectToolsVersion).MaxOrDefault();
        version = MathEx.Max(version, frameworkVersion);

        return version;
    }

    /// <summary>
    /// Null gives null; any framework TryGetToolsVersion cannot map raises a ConfigException naming
    /// it.
    /// </summary>
    [return: NotNullIfNotNull("tfm")]
    public static Version? GetRequiredToolsVersion(AssemblyReference? tfm, bool strict)
    {
        if (tfm is null)
            return null;

        var version = TryGetToolsVersion(tfm, strict);
        if (version is null)
            throw new ConfigException(string.Format(StringTable4.Get(-661652979), tfm));

        return version;
    }

    /// <summary>
    /// Identifiers are compared with ordinal string equality. Within a branch, thresholds are
    /// checked from highest down and the first one met wins. An unknown identifier, or a version
    /// below a branch's lowest threshold, yields null.
    /// </summary>
    private static Version? TryGetToolsVersion(AssemblyReference? tfm, bool strict)
    {
        if (tfm is null)
            return null;

        string identifier = tfm.Identifier;

        if (identifier == StringTable4.Get(-662451698))
        {
            var version = tfm.Version;
            if (version >= VersionLimits.Net45)
                return new Version(4, 5);
            else if (version >= VersionLimits.Net40)
                return FrameworkVersions2.Version40;
            else if (version >= VersionLimits.Net35)
                return FrameworkVersions2.Version35;
            else if (version >= VersionLimits.Net20)
                return FrameworkVersions2.Version20;
            else if (version >= VersionLimits.Net11)
                return new Version(1, 1);
            else if (version >= VersionLimits.Net10)
                return new Version(1, 0);
            else
                return null;
        }
        else if (identifier == StringTable4.Get(-662461000))
        {
            var version = tfm.Version;
            if (version >= new Version(2, 1))
                return FrameworkVersions2.Version160;
            else if (version >= new Version(1, 0))
                return FrameworkVersions2.Version150;
            else
                return null;
        }
        else if (identifier == StringTable4.Get(-662460851))
        {
            // strict only matters between releases 2.1 and 3.0. For example, 2.1 maps to
            // Version160 when not strict, but falls through to the 2.0 check and Version150 when
            // strict.
            var version = tfm.Version;
            if (version >= FrameworkVersions.GetRelease10_0())
                return FrameworkVersions2.Version180;
            else if (version >= FrameworkVersions.GetRelease6_0())
                return FrameworkVersions2.Version170;
            else if (version >= FrameworkVersions.GetRelease5_0())
                return new Version(16, 8);
            else if (version >= FrameworkVersions.GetRelease3_0())
                return FrameworkVersions2.Version160;
            else if (!strict && version >= FrameworkVersions.GetRelease2_1())
                return FrameworkVersions2.Version160;
            else if (version >= FrameworkVersions.GetRelease2_0())
                return FrameworkVersions2.Version150;
            else if (version >= FrameworkVersions.GetRelease1_0())
                return FrameworkVersions2.Version140;
            else
                return null;
        }
        else if (identifier == StringTable4.Get(-662232345))
        {
            var version = tfm.Version;
            if (version >= new Version(4, 5, 1))
                return FrameworkVersions2.Version140;
            else if (version >= new Version(4, 5))
                return FrameworkVersions2.Version120;
            else
                return null;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// With combine, the file's own versions pass through CombineVersions with the scope's
    /// highest-version reader; without it, they are returned as read.
    /// </summary>
    private static (Version?, Version?) GetVersionsFromFile(string path, bool combine)
    {
        var scope = new VersionFileScope { FilePath = path };

        if (combine)
            return CombineVersions(scope.ReadVersions, scope.ReadHighestVersion);

        return ReadVersions(scope.FilePath);
    }

    /// <summary>
    /// Maps each enumerated source to its project tools version, drops those failing
    /// IsVersionPresent and returns the highest remaining one.
    /// </summary>
    private static Version? GetHighestProjectToolsVersion(string? path)
    {
        if (string.IsNullOrEmpty(path))
            return null;

        return VersionDetection.EnumerateSource(path)
            .Select(GetProjectToolsVersion)
            .Where(IsVersionPresent)
            .MaxOrDefault();
    }

    /// <summary>
    /// Both values go through strict conversion. An SDK version that converts to null takes the
    /// tools version, so it is null only when both are.
    /// </summary>
    private static (Version?, Version?) ReadVersions(string? path)
    {
        if (string.IsNullOrEmpty(path))
            return (null, null);

        var version = VersionDetection.ReadVersionFromFile(path, out var sdkVersion);
        version = FrameworkVersions2.ToSupportedVersionStrict(version);
        sdkVersion = FrameworkVersions2.ToSupportedVersionStrict(sdkVersion) ?? version;

        return (version, sdkVersion);
    }

    private sealed partial class ProjectNamespaceScope
    {
        /// <summary>
        /// Stays null until GetProjectToolsVersion assigns it after loading the document.
        /// </summary>
        public XNamespace Namespace = null!;
    }

    private sealed partial class VersionFileScope
    {
        public string? FilePath;
    }

    private sealed partial class ToolsVersionScope
    {
        public string? ToolsVersion;
        /// <summary>
        /// Set in GetToolsVersion's initializer and checked for null right after.
        /// </summary>
        public string ProjectPath = null!;
    }
}
