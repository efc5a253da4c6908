/// <summary>
/// A row of the writer's annotation table.
/// </summary>
internal sealed class RecordEntry : EntityBase, IVisitable2
{
}
