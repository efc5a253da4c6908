/// <summary>
/// Marks a collection that takes the declarations of a script or metadata item.
/// </summary>
internal interface IDeclarationAcceptor
{
}
