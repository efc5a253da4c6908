/// <summary>
/// A row of the writer's attribute table.
/// </summary>
internal sealed class LinkRecord : EntityBase, IVisitable2
{
}
