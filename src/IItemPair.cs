/// <summary>
/// Exposes two symbol nodes, a first and a second.
/// </summary>
interface IItemPair
{
    SymbolNode3 GetFirst();
    SymbolNode3 GetSecond();
}
