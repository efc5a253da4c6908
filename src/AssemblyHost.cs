using System.ComponentModel.Composition;

/// <summary>
/// The assembly host of the program's composition, which parts import through MEF (PluginConfig,
/// ResourceProvider, ExportedItemFinder) or are handed (ParseNodeFinder, ResolverSource); no file
/// calls a member of it, so it has none.
/// </summary>
[Export]
internal sealed class AssemblyHost
{
}
