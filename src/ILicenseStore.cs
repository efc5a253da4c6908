/*
 * Stores license data from an input stream or to a path, and lists stored assemblies.
 */
using System.Collections.Generic;
using System.IO;

interface ILicenseStore
{
    void Store(Stream input, Stream? output, ModuleDescriptor2? module);
    void StoreAs(string path, ModuleDescriptor2? module);
    IEnumerable<AssemblyInfo> GetStored();
}
