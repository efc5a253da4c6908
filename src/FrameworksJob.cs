using System;
using System.IO;
using Talrono.FX.Math.Intervals;

/// <summary>
/// The <c>frameworks</c> job: lists the .NET Frameworks that <see cref="FrameworkLocator"/> finds
/// (the version found, the release it provides, its marks), newest first, optionally only those
/// from version FROM to version TO (both inclusive).
/// </summary>
static class FrameworksJob
{
    internal static int Run(TextWriter output, string[] arguments)
    {
        if (arguments.Length > 2)
            throw new ArgumentException("frameworks: give at most a lowest and a highest version.");

        Version from = arguments.Length > 0 ? Version.Parse(arguments[0]) : null;
        Version to = arguments.Length > 1 ? Version.Parse(arguments[1]) : null;
        foreach (IFormatterSource framework in FrameworkLocator.GetInstalledFrameworks(ValueInterval.Inclusive(from, to), LocatorOptions.None))
            output.WriteLine(framework.Version + " " + framework.Component.Version + " " + framework.Flags);
        return 0;
    }
}
