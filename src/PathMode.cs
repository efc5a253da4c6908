/// <summary>
/// The form a path is asked for: a registry key path, or a path of the native file system.
/// </summary>
enum PathMode
{
	Registry,
	Native
}
