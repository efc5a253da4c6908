using System.Collections.Generic;

/// <summary>
/// Expands one symbol node into a sequence of symbol nodes.
/// </summary>
interface IItemExpander
{
    IEnumerable<SymbolNode3> Expand(SymbolNode3 node);
}
