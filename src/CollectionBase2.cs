/// <summary>
/// The base of the lists of rows that the metadata writer lays out.
/// </summary>
internal abstract class CollectionBase2<T>
{
}
