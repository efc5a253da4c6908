/// <summary>
/// Supplies a package item and its scoped source item.
/// </summary>
interface IPackageSource
{
    PackageItem GetPackage();
    ScopedItem GetSource();
}
