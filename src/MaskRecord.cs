/// <summary>
/// A row of the writer's literal table.
/// </summary>
internal sealed class MaskRecord : EntityBase, IVisitable2
{
}
