/// <summary>
/// A product, package or collection that carries annotations (IProductInfo, IPackageInfo,
/// IChildCollection).
/// </summary>
internal interface IAnnotated
{
}
