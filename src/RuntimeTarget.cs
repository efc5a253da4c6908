/*
 * Describes a runtime target by a requested version and a display name, and resolves the matching
 * installed runtime entry on demand. The entry is found by searching FrameworkDetection over an
 * interval computed from the target version. Version and DisplayString come from that resolved
 * entry, not from TargetVersion, so reading them triggers resolution and throws if nothing
 * matches.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Talrono.FX.Math.Intervals;
using Talrono.FX.Threading;

sealed class RuntimeTarget : FrameworkTarget
{
    string _displayString;

    readonly string _displayName;

    [DebuggerBrowsable( DebuggerBrowsableState.Never )]
    EvaluateOnce<IRuntimeEntry> _assetInformation;

    public string DisplayString => _displayString ??=
        PlatformIdentifiers.ResolveProductIdByVersionAndChannel( AssetInformation.Configuration.Name, Version, "3" );

    public string DisplayName => _displayName;

    public Version Version => AssetInformation.Configuration.Version;

    public IRuntimeEntry AssetInformation => _assetInformation.Value;

    readonly Version _targetVersion;

    public Version TargetVersion => _targetVersion;

    public RuntimeTarget( Version targetVersion, string displayName )
    {
        _targetVersion = targetVersion;
        _displayName = displayName;
        _assetInformation = new EvaluateOnce<IRuntimeEntry>( ResolveEntry );
    }

    IRuntimeEntry ResolveEntry( )
    {
        var version = TargetVersion;
        return FrameworkDetection.Enumerate( ComputeInterval( version ), QueryOptions.None ).FirstOrDefault( )
            ?? throw new InvalidOperationException( string.Format( "Cannot find a runtime for version '{0}'.", version ) );
    }

    public override string ToString( ) => DisplayString;

    internal static ValueInterval<Version> ComputeInterval( Version version )
    {
        // Only major and minor are kept. For example, 4.5.2 gives 4.5 and the interval from 4.5 to
        // 5.0, and 1.1 gives the single version 1.1. A major of 2 runs up to the version from
        // FrameworkVersions.GetVersion40, and any other major, including 3, throws.
        int major = version.Major;

        var fv = new Version( major, version.Minor );

        return major switch
        {
            1 => ValueInterval.Degenerate( fv ),
            2 => ValueInterval.Create( fv, FrameworkVersions.GetVersion40( ) ),
            4 => ValueInterval.Create( fv, new Version( major + 1, 0 ) ),
            _ => throw new InvalidOperationException( $"Invalid profile format '{version}'." )
        };
    }
}
