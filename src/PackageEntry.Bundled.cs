using System;
using Talrono.FX.Math.Intervals;

internal sealed partial class PackageEntry
{
    public override ToolKind ToolKind => ToolKind.Package;

    /// <summary>
    /// The tools package bundled with the program, when its version lies in the range. This
    /// program is built without such a package, so there is none to offer.
    /// </summary>
    internal static PackageEntry FindBundled(Interval<Version> versions)
    {
        return null;
    }
}
