/*
 * Supplies a module whose only part is one DefaultRecord.
 */
using System.Collections.Generic;

sealed class DefaultEntries : ModuleBase
{
    public override IEnumerable<IRecord4> CreateParts() =>
        new IRecord4[]
        {
            new DefaultRecord()
        };
}
