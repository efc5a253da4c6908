/// <summary>
/// One entry of a DocumentInfo, kept in its live entry list.
/// </summary>
internal class ChildItem
{
}
