/// <summary>
/// Marks a row or table that the metadata writer walks over.
/// </summary>
internal interface IVisitable2
{
}
