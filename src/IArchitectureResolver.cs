using Microsoft.Win32;

/// <summary>
/// A product (an SDK) whose registry key records the frameworks that came with it, and the
/// product it builds on.
/// </summary>
interface IArchitectureResolver
{
    IArchitectureResolver? Parent { get; }

    /// <summary>
    /// Opens the product's registry key, or gives null when it is gone.
    /// </summary>
    RegistryKey? OpenKey();
}
