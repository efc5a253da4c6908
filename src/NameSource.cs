/// <summary>
/// The visibility of a manifest resource.
/// </summary>
enum NameSource
{
    Public = 1,
    Private = 2
}
