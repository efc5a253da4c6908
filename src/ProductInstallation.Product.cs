/// <summary>
/// A product found by its id and install path: the path identifies it, the id is its kind.
/// </summary>
internal abstract partial class ProductInstallation
{
    public override string PathIdentity => productPath;

    public override ProductInfo ProductInfo => productInfo ??= new ProductInfo(productId);
}
