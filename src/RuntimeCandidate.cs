using Talrono.FX.Math.Intervals;
using Talrono.FX.Threading;
using System;
using System.Linq;

/// <summary>
/// Represents an Evsatia.NET zero installation.
/// </summary>
sealed class RuntimeCandidate : IZeroInstallation
{
    /// <summary>
    /// Computed on first read of ProgramFile and then reused; it is never reset.
    /// </summary>
    string? _programFile;

    readonly string _location;
    EvaluateOnce<LibraryResolver> _zeroEmulation;
    readonly Version _version;

    public RuntimeCandidate(Version version, string location)
    {
        _version = version;
        _location = location;
        // The emulation search is deferred until Emulation is first read, so constructing a
        // candidate never touches the repository.
        _zeroEmulation = new(GetBestEmulation);
    }

    /// <summary>
    /// Gets a program file name.
    /// </summary>
    public string ProgramFile => _programFile ??= PathUtility.GetProgramFilePath(Emulation.Runtime.Version, Emulation, StringTable4.Get(-661665387));

    /// <summary>
    /// Gets location of the zero installation.
    /// </summary>
    public string RuntimeName => _location;

    /// <summary>
    /// Gets a semantic version of the zero installation.
    /// </summary>
    public Version Version => _version;

    /// <summary>
    /// Gets a zero ecosystem emulation that is most suitable to current environment.
    /// </summary>
    public LibraryResolver Emulation => _zeroEmulation.Value;

    public Version CompactSemanticVersion => Emulation.Runtime.Version;

    /// <summary>
    /// Major 1 matches exactly Major.Minor, major 2 runs from Major.Minor up to the upper bound,
    /// and major 4 stays below the next major; for example 4.3.1 gives [4.3, 5.0). Any other major
    /// throws.
    /// </summary>
    internal static ValueInterval<Version> GetVersionInterval(Version version)
    {
        int major = version.Major;
        var compactVersion = new Version(major, version.Minor);
        return major switch
        {
            1 => ValueInterval.Degenerate(compactVersion),
            2 => ValueInterval.Create(compactVersion, VersionLimits.GetUpperBound()),
            4 => ValueInterval.Create(compactVersion, new Version(major + 1, 0)),
            _ => throw new InvalidOperationException($"Evsatia.NET version {version} not supported."),
        };
    }

    /// <summary>
    /// Takes the first resolver in the version interval and throws when there is none, so Emulation
    /// never returns null.
    /// </summary>
    LibraryResolver GetBestEmulation()
    {
        Version version = Version;
        return RuntimePlatforms.FindResolvers(GetVersionInterval(version), PlatformSearchOptions.None).FirstOrDefault() ?? throw new InvalidOperationException($"Zero emulation of version {version} not found in the zero installation repository.");
    }

    public override string ToString() => ProgramFile;
}
