/// <summary>
/// Base of the descriptions of a tool's files (NamedVersion: a file and the version it has).
/// </summary>
abstract class ToolDescriptor
{
}
