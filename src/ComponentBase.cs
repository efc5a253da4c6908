/// <summary>
/// Base of the product's component descriptions (a component and the version it needs).
/// </summary>
abstract class ComponentBase
{
}
