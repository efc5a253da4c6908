using System;

/// <summary>
/// A framework that the framework locator reports: its version, its target marks and the
/// component it provides.
/// </summary>
interface IFormatterSource
{
    Version Version { get; }

    TargetFlags Flags { get; }

    FrameworkInstall Component { get; }
}
