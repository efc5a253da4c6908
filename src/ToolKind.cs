/// <summary>
/// Where a discovered tool comes from: an installed product, or a package.
/// </summary>
enum ToolKind
{
    Product,
    Package
}
