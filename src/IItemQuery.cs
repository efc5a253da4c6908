using System.Collections.Generic;

/// <summary>
/// Reports whether items exist and lists symbol nodes for a context.
/// </summary>
interface IItemQuery
{
    bool HasItems();
    IEnumerable<SymbolNode3> GetItems(ServiceContext2 context);
}
