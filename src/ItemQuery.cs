/// <summary>
/// A metadata token that a row of the writer points at.
/// </summary>
internal readonly struct ItemQuery
{
}
