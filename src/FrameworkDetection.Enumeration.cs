using System;
using System.Collections.Generic;
using Talrono.FX.Math.Intervals;

static partial class FrameworkDetection
{
    public static IEnumerable<IRuntimeEntry> Enumerate(ValueInterval<Version> versions, QueryOptions options)
    {
        IRuntimeEntry? entry;

        // 4.5 and later replace 4.0 in place, so 4.0 is only probed when no 4.5+ entry matched the
        // range.
        if (ValueInterval.InclusiveExclusive(FrameworkVersions.GetVersion45(), new Version(5, 0)).Overlaps(versions) &&
            TryProbe(in versions, ProbeByRelease, out entry) &&
            versions.Contains(entry.Configuration.Version))
        {
            yield return entry;
        }
        else if (versions.Contains(FrameworkVersions.GetVersion40()) &&
            TryProbeNewest(new SingleItemList<Version>(FrameworkVersions.GetVersion40()), out entry))
        {
            yield return entry;
        }

        // 2.0 through 3.5 share one runtime, so one lookup covers all three and the parent chain
        // reaches the older ones.
        var legacyRange = ValueInterval.Inclusive(FrameworkVersions.GetVersion20(), FrameworkVersions.GetVersion35());
        if (legacyRange.Overlaps(versions) &&
            TryProbeNewest(FrameworkVersions.EnumerateVersions().Intersect(legacyRange), out entry))
        {
            do
            {
                if (versions.Contains(entry.Configuration.Version))
                    yield return entry;

                // Without IncludeParents only the newest matching entry in this family is
                // considered.
                if ((options & QueryOptions.IncludeParents) == 0)
                    break;

                // An entry whose version is outside the range is passed over, but its parents are
                // still tried.
                entry = entry.Parent;
            }
            while (entry != null);
        }

        if (versions.Contains(FrameworkVersions.GetVersion11()) &&
            TryProbeNewest(new SingleItemList<Version>(FrameworkVersions.GetVersion11()), out entry))
        {
            yield return entry;
        }

        if (versions.Contains(FrameworkVersions.GetVersion10()) &&
            TryProbe(in versions, ProbeVersion10, out entry))
        {
            yield return entry;
        }
    }

    sealed partial class FrameworkKey : IEquatable<FrameworkKey>
    {
        /// <summary>
        /// Only versions with profile variants are supported; any other major.minor throws.
        /// </summary>
        static IEnumerable<FrameworkVersion> EnumerateFrameworkVersions(Version version)
        {
            int majorVersion = version.Major;
            int minorVersion = version.Minor;
            if (majorVersion == 1 && minorVersion == 1)
            {
                yield return FrameworkVersion.Version11;
                yield break;
            }
            else if (majorVersion == 2)
            {
                if (minorVersion == 0)
                {
                    yield return FrameworkVersion.Version20;
                    yield break;
                }
            }
            else if (majorVersion == 3)
            {
                if (minorVersion == 0)
                {
                    yield return FrameworkVersion.Version30;
                    yield break;
                }

                if (minorVersion == 5)
                {
                    // Client profile comes before the full profile for 3.5 and 4.0.
                    yield return FrameworkVersion.Version35ClientProfile;
                    yield return FrameworkVersion.Version35;
                    yield break;
                }
            }
            else if (majorVersion == 4)
            {
                if (minorVersion == 0)
                {
                    yield return FrameworkVersion.Version40ClientProfile;
                    yield return FrameworkVersion.Version40;
                    yield break;
                }
            }

            throw new ArgumentOutOfRangeException(TextTable.jt(1291588646));
        }
    }
}
