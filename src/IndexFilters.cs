/// <summary>
/// Holds no members here.
/// </summary>
static partial class IndexFilters
{
}
