/*
 * A MEF-exported module, created new for each import, that is supported only when the imported
 * host's module references the assembly named by a string-table entry, compared loosely.
 */
using System.ComponentModel.Composition;
using System.Linq;

[Export]
[PartCreationPolicy(CreationPolicy.NonShared)]
sealed class TraceDataRewriter : ModuleBase
{
    [Import] public required IDependencyHost PrimaryProvider { private get; init; }
    [Import] public required ConfigSource5 ConfigProvider { private get; init; }

    LazyHelper _lazyHelper;

    public override bool IsSupported() =>
        PrimaryProvider.Module.GetReferencedAssemblies().Contains(
            new AssemblyIdentity5(StringTable4.GetString(-662064539)),
            NameComparer.Loose());

    /// <summary>
    /// Creates the helper on first use and reuses it afterwards.
    /// </summary>
    LazyHelper GetLazyHelper() => _lazyHelper ??= new LazyHelper();
}
