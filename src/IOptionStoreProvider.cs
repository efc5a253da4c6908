/// <summary>
/// Hands out option stores: the default store, or one by name to get, open or create.
/// </summary>
interface IOptionStoreProvider
{
    IOptionStore GetDefaultStore();
    IOptionStore GetStore(string name);
    IOptionStore OpenStore(string name);
    IOptionStore CreateStore(string name);
}
