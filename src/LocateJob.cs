using System;
using System.IO;
using Talrono.FX.Math.Intervals;

/// <summary>
/// The <c>locate</c> job: lists the build tools that <see cref="MsBuildLocator"/> finds, best
/// first, optionally only those from version FROM to version TO (both inclusive).
/// </summary>
static class LocateJob
{
    internal static int Run(TextWriter output, string[] arguments)
    {
        if (arguments.Length > 2)
            throw new ArgumentException("locate: give at most a lowest and a highest version.");

        Version from = arguments.Length > 0 ? Version.Parse(arguments[0]) : null;
        Version to = arguments.Length > 1 ? Version.Parse(arguments[1]) : null;
        foreach (DiscoveredTool tool in MsBuildLocator.SelectInstances(ValueInterval.Inclusive(from, to), LocateOptions.None))
            output.WriteLine(tool.ToolchainVersion + " " + tool.PathIdentity + " " + tool.Capability);
        return 0;
    }
}
