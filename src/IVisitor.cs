/// <summary>
/// A visitor of the metadata model; its attributes derive from it.
/// </summary>
internal interface IVisitor
{
}
