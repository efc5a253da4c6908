/// <summary>
/// The base of the rows that the metadata writer lays out.
/// </summary>
internal abstract class EntityBase
{
}
