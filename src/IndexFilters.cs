/// <summary>
/// Holds no members here.
/// </summary>
static class IndexFilters
{
}
