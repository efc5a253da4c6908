/// <summary>
/// The header that the metadata writer's hosts and renderers carry.
/// </summary>
internal class Header
{
}
