/// <summary>
/// The registry hive that a RegistryLocator opens: <see cref="Default"/> is the machine's.
/// </summary>
enum RegistryTarget
{
	Default,
	CurrentUser
}
