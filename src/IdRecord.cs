/// <summary>
/// A row of the writer's parameter table.
/// </summary>
internal sealed class IdRecord : EntityBase, IVisitable2
{
}
