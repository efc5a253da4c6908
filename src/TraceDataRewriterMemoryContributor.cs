/*
 * A MEF-exported module, created new for each import, that is supported only when the imported
 * catalog's module loosely references the assembly named by a string-table entry.
 */
using System.ComponentModel.Composition;
using System.Linq;

[Export]
[PartCreationPolicy(CreationPolicy.NonShared)]
sealed class TraceDataRewriterMemoryContributor : ModuleBase
{
    [Import] public required IDependencyHost PrimaryCatalog { private get; init; }
    [Import] public required ConfigSource5 ConfigCatalog { private get; init; }

    public override bool IsSupported() =>
        PrimaryCatalog.Module.GetReferencedAssemblies().Contains(
            new AssemblyIdentity5(StringTable4.GetString(-662026356)),
            NameComparer.Loose());
}
