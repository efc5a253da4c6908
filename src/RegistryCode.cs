/// <summary>
/// The code stored with a component's registry entry (RegistryKeyManager.CreateKeyWithValues).
/// </summary>
enum RegistryCode
{
	None = 0
}
