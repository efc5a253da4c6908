using System;

/// <summary>
/// Flags of the installation probes that the framework locator hands on.
/// </summary>
[Flags]
enum LocatorFlags
{
    None = 0,
    Raw = 1,
}
