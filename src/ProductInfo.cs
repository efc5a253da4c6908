/// <summary>
/// The product an installation belongs to, known by its kind (the product id).
/// </summary>
class ProductInfo
{
    readonly string productKind;

    protected ProductInfo()
    {
    }

    public ProductInfo(string productKind)
    {
        this.productKind = productKind;
    }

    public virtual string ProductKind => productKind;
}
