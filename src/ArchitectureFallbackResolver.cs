/*
 * Resolves a native path through the base resolver, with a fallback for 32-bit or unspecified
 * requests on a 64-bit OS (X64 or Arm64): if the first path is missing, the X64 path is used
 * instead when that file exists. It also adds "Resources" after the base version sources.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Talrono.FX.IO;

sealed class ArchitectureFallbackResolver : VersionedTag
{
    public override string? ResolveNativePath(string? argument, Architecture? architecture)
    {
        string? location = base.ResolveNativePath(argument, architecture);

        if (argument is not null)
        {
            // A null architecture is handled like X86.
            bool legacy = !architecture.HasValue || architecture.GetValueOrDefault() == Architecture.X86;
            if (legacy)
            {
                Architecture osArch = RuntimeInformation.OSArchitecture;
                legacy = osArch == Architecture.X64 || osArch == Architecture.Arm64;
            }

            if (legacy && !PathPolyfills.Exists(location))
            {
                string? location2 = base.ResolveNativePath(argument, Architecture.X64);
                // The X64 result replaces the original only if it exists; otherwise the missing
                // original path is returned.
                if (File.Exists(location2))
                {
                    location = location2;
                }
            }
        }

        return location;
    }

    protected override IEnumerable<IEnumerable<string>> GetVersionSources()
    {
        return base.GetVersionSources().Append(new SingleItemList6<string>("Resources"));
    }
}
