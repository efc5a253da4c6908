using System.ComponentModel.Composition;

/// <summary>
/// The event bus of the program's composition, which parts import through MEF (PluginConfig,
/// PluginModule, ExportedItemFinder); no file calls a member of it, so it has none.
/// </summary>
[Export]
internal sealed class EventBus
{
}
