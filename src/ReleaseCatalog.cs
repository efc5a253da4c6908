/*
 * Finds installed releases that match a version interval and caches the first one found over all
 * versions. Lookup goes to ReleaseHolder.ReleaseLookup on Windows only; elsewhere, or for an empty
 * interval, nothing is returned, so Current throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Talrono.FX.Math.Intervals;

static partial class ReleaseCatalog
{
    private static IReleaseInfo cachedValue;

    public static IReleaseInfo Current( )
    {
        // No lock guards the cache, so concurrent first calls may each resolve, and the value
        // assigned last is kept. A failed lookup throws before anything is cached, so the next
        // call tries again.
        var r = cachedValue;
        if ( r == null )
        {
            r = ResolveFirst( );
            var r_ = r;
            cachedValue = r_;
        }

        return r;
    }

    private static IReleaseInfo ResolveFirst( )
    {
        return EnumerateMatching( ValueInterval.Infinite<Version>( ), SearchFlags.None ).FirstOrDefault( )
            ?? throw new RuntimeLookupException( "Installation not found." );
    }

    public static IEnumerable<IReleaseInfo> EnumerateMatching(
        ValueInterval<Version> versionSequence, SearchFlags flags )
    {
        if ( versionSequence.IsEmpty )
            return Array.Empty<IReleaseInfo>( );

        return EnumerateForPlatform( (Interval<Version>)versionSequence, flags );
    }

    private static IEnumerable<IReleaseInfo> EnumerateForPlatform(
        Interval<Version> versionSequence, SearchFlags flags )
    {
        if ( RuntimeInformation.IsOSPlatform( OSPlatform.Windows ) )
        {
            return ReleaseHolder.ReleaseLookup.Enumerate(
                versionSequence, flags );
        }
        else
        {
            return Array.Empty<IReleaseInfo>( );
        }
    }
}
