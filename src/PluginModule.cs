using System.Collections.Generic;
using System.ComponentModel.Composition;

sealed class PluginModule
    : ModuleBase
{
    [Import]
    EventBus eventBus;
    /// <summary>
    /// Never assigned in the code shown here.
    /// </summary>
    AssemblyIdentity5 identity;

    public override bool IsAvailable() => true;

    public override IEnumerable<IRecord4> CreateParts() =>
	new IRecord4[]
	{
	    new PluginRecord()
	};
}
