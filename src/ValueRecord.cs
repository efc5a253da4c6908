/// <summary>
/// A row of the writer's value table.
/// </summary>
internal sealed class ValueRecord : EntityBase, IVisitable2
{
}
