using System;

/// <summary>
/// Marks that the framework locator sets on a found framework.
/// </summary>
[Flags]
enum TargetFlags
{
    None = 0,

    /// <summary>
    /// The framework is 4.8 or 4.8.1.
    /// </summary>
    Net48 = 1,

    /// <summary>
    /// The framework sorts as an update of 4.5 rather than by its own version.
    /// </summary>
    LegacyVersion = 2,
}
