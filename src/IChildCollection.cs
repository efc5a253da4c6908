/// <summary>
/// Combines package, product and annotation contracts and adds named children.
/// </summary>
interface IChildCollection : IPackageInfo, IProductInfo, IAnnotated
{
    void AddChild(string name);
}
