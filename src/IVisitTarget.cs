/// <summary>
/// A node that a metadata walk visits by its address.
/// </summary>
internal interface IVisitTarget
{
}
