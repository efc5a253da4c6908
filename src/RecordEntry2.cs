/// <summary>
/// A row of the writer's import table.
/// </summary>
internal sealed class RecordEntry2 : EntityBase, IVisitable2
{
}
