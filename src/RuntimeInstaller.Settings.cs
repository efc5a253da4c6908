// The rest of RuntimeInstaller (src/RuntimeInstaller.cs): the settings file that the
// installer hands to it (IInstallOptions.SetSettingsFilePath).
sealed partial class RuntimeInstaller
{
	string? m_SettingsFilePath;

	public string? GetSettingsFilePath() => m_SettingsFilePath;

	public void SetSettingsFilePath(string path) => m_SettingsFilePath = path;
}
