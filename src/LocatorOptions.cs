using System;

/// <summary>
/// Options of the framework locator.
/// </summary>
[Flags]
enum LocatorOptions
{
    None = 0,

    /// <summary>
    /// Keeps the order of the scan and maps no version.
    /// </summary>
    Raw = 1,

    /// <summary>
    /// Sorts 4.8 by its own version rather than as an update of 4.5.
    /// </summary>
    NoLegacyMapping = 2,
}
