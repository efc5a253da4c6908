/*
 * Loads license sources, optionally from an assembly, and lists ids for each context.
 */
using System.Collections.Generic;

interface ILicenseSource
{
    void Load();
    void LoadFrom(AssemblyDescriptor assembly);
    IEnumerable<string>? GetLicenseIds(ServiceContext2 context);
}
