using Microsoft.Win32;

/// <summary>
/// Opens keys in one registry hive and hands out the writer of the product's keys there.
/// </summary>
sealed class RegistryLocator
{
	readonly RegistryTarget m_Target;

	public RegistryLocator(RegistryTarget target)
	{
		m_Target = target;
	}

	RegistryKey GetHive() => m_Target == RegistryTarget.CurrentUser ? Registry.CurrentUser : Registry.LocalMachine;

	/// <summary>
	/// Opens the key, creating it when it is missing.
	/// </summary>
	public RegistryKey OpenOrCreateKey(string path, bool writable) =>
		GetHive().OpenSubKey(path, writable) ?? GetHive().CreateSubKey(path);

	public RegistryWriter GetAccessor() => new(this);
}
