/// <summary>
/// The base of the metadata writer's tables: a table of rows of one kind.
/// </summary>
internal abstract class EntryListBase<TRow> : IVisitable2
{
}
