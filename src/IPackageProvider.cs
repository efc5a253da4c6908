/// <summary>
/// Supplies a single scoped item.
/// </summary>
interface IPackageProvider
{
    ScopedItem GetItem();
}
