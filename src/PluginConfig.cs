/*
 * MEF export whose EventBus and AssemblyHost imports are filled during composition; also keeps
 * flags, state and names.
 */
using System.ComponentModel.Composition;

[Export]
internal sealed partial class PluginConfig
{
	[Import]
	private EventBus eventBus;

	[Import]
	private AssemblyHost assemblyHost;

	private bool initialized;

	private bool enabled;

	private PluginConfig.State state;

	private TermNameSource termNames;

	private System.Collections.Generic.List<string> names;
}
