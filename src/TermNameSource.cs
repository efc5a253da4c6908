/// <summary>
/// A source of term names (PluginConfig keeps one; the text search resolves to them); no file in
/// the build calls a member of it, so it has none.
/// </summary>
internal class TermNameSource
{
}
