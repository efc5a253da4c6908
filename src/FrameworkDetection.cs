/*
 * Defines three fixed registry targets. Each pairs an architecture (x86, x64 or Arm64) with a
 * subkey from TextTable and a registry view: the 32-bit view for x86, the 64-bit view for the
 * other two. A pair also holds the version from GetVersion481 together with the number 533325.
 */
using System;
using Microsoft.Win32;
using RA = System.Runtime.InteropServices.Architecture;

static partial class FrameworkDetection
{
    static readonly RegistryTarget Win32Entry = new()
    {
        Architecture = RA.X86,
        Subkey = TextTable.jt(1291589983),
        View = RegistryView.Registry32
    };

    static readonly RegistryTarget X64Entry = new()
    {
        Architecture = RA.X64,
        Subkey = TextTable.jt(1291589816),
        View = RegistryView.Registry64
    };

    static readonly RegistryTarget Arm64Entry = new()
    {
        Architecture = RA.Arm64,
        Subkey = TextTable.jt(1291589775),
        View = RegistryView.Registry64
    };

    static readonly (Version, int) BuildInfo = (FrameworkVersions.GetVersion481(), 533325);
}
