/*
 * Lazily concatenates names from three sources in a fixed order, ending with the component names
 * from LabelTable, whose keys are dropped.
 */
using System.Collections.Generic;

static partial class KnownNames
{
    internal static IEnumerable<string> EnumerateAll()
    {
        foreach (ErrorPayload payload in cjn.rdg())
            yield return TypeNameFormatter.kyn(payload);

        foreach (var item in cl.diw())
            yield return item.aafc();

        foreach (var (_, name) in LabelTable.EnumerateNamedComponents())
            yield return name;
    }
}
