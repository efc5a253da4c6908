/*
 * Reads license text for a package identity or an assembly, or all entries under a path, through a
 * settable locator.
 */
using System.Collections.Generic;

interface ILicenseReader
{
    string? ReadLicense(PackageIdentity? identity);
    string? ReadName(AssemblyInfo assembly);
    void SetLocator(IResourceLocator locator);
    void RemoveLocator(IResourceLocator locator);

    FileSourceBase? Locator { get; }

    IEnumerable<string> ReadAll(string path);
}
