using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using SELVARIA.Configuration.SettingsProviders;
using Talrono.Evsatia.NET.Configuration;
using Talrono.Evsatia.NET.Configuration.Settings;
using Xunit;

public class SettingsTests : IDisposable
{
	// The providers write under the user's application data folders; the XDG variables (and the U3
	// data variable) point them at this scratch folder.
	static readonly string[] Variables = { "XDG_DATA_HOME", "XDG_CONFIG_HOME", "U3_APP_DATA_PATH" };
	readonly string m_Folder = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
	readonly string?[] m_Saved = Variables.Select(Environment.GetEnvironmentVariable).ToArray();

	public SettingsTests()
	{
		foreach (var name in Variables)
			Environment.SetEnvironmentVariable(name, Path.Combine(m_Folder, name));
		StartAfresh();
	}

	public void Dispose()
	{
		for (int i = 0; i < Variables.Length; i++)
			Environment.SetEnvironmentVariable(Variables[i], m_Saved[i]);
		StartAfresh();
		if (Directory.Exists(m_Folder))
			Directory.Delete(m_Folder, true);
	}

	/// <summary>
	/// New settings instances (with new providers), as in a new process.
	/// </summary>
	static void StartAfresh()
	{
		General.GetInstance().InvalidateCache();
		Project.GetInstance().InvalidateCache();
		Schema.GetInstance().InvalidateCache();
		Traits.GetInstance().InvalidateCache();
		Credentials.GetInstance().InvalidateCache();
	}

	/// <summary>
	/// The folder that holds one subfolder per version.
	/// </summary>
	string VersionsFolder()
	{
		General.GetInstance().Day = 0;
		General.GetInstance().Save();
		var file = Directory.GetFiles(m_Folder, "General.config", SearchOption.AllDirectories).Single();
		Directory.Delete(Path.GetDirectoryName(file)!, true);
		StartAfresh();
		return Path.GetDirectoryName(Path.GetDirectoryName(file))!;
	}

	static void WriteSettings(string folder, string version, string group, string xml)
	{
		Directory.CreateDirectory(Path.Combine(folder, version));
		File.WriteAllText(Path.Combine(folder, version, group + ".config"), "<configuration>" + xml + "</configuration>");
	}

	[Fact]
	public void SavedSettingsAreReadBackFromTheCurrentVersionFolder()
	{
		var deploymentId = Guid.NewGuid();
		ProductSettings.General.Priority = 3;
		ProductSettings.General.CacheTime = new DateTime(2024, 5, 6);
		ProductSettings.General.Save(true);
		ProductSettings.Project.ProjectIntegrationMode = "Solution";
		ProductSettings.Project.Save(false);
		ProductSettings.Traits.DeploymentId = deploymentId;
		ProductSettings.Traits.Save(true);
		ProductSettings.Credentials.StackTracePasswords = "secret";
		ProductSettings.Credentials.Save(true);

		StartAfresh();
		Assert.Equal(3, ProductSettings.General.Priority);
		Assert.Equal(new DateTime(2024, 5, 6), ProductSettings.General.CacheTime);
		Assert.Equal("Solution", ProductSettings.Project.ProjectIntegrationMode);
		Assert.Equal(deploymentId, ProductSettings.Traits.DeploymentId);
		Assert.Equal("secret", ProductSettings.Credentials.StackTracePasswords);

		var version = typeof(General).Assembly.GetName().Version!.ToString();
		var file = Directory.GetFiles(m_Folder, "General.config", SearchOption.AllDirectories).Single();
		Assert.Equal(version, Path.GetFileName(Path.GetDirectoryName(file)));

		// A file cut short after its declaration reads as defaults and is written anew.
		File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><Priority>5");
		StartAfresh();
		Assert.Equal(0, ProductSettings.General.Priority);
		ProductSettings.General.Priority = 4;
		ProductSettings.General.Save(true);
		StartAfresh();
		Assert.Equal(4, ProductSettings.General.Priority);
	}

	[Fact]
	public void TheFirstStartOfAVersionTakesTheSettingsOfTheNewestOlderVersionOnce()
	{
		var folder = VersionsFolder();
		WriteSettings(folder, "0.8", "General", "<Priority>2</Priority>");
		WriteSettings(folder, "0.9", "General", "<Priority>7</Priority>");
		WriteSettings(folder, "0.9", "Traits", "<ProgrammingLanguage>VB</ProgrammingLanguage>");
		WriteSettings(folder, "99.0", "General", "<Priority>9</Priority>");
		WriteSettings(folder, "old", "General", "<Priority>1</Priority>");

		Assert.Equal(7, ProductSettings.General.Priority);
		// Upgrading General migrates the schema, which upgrades the other groups.
		Assert.Equal("VB", Traits.GetInstance().ProgrammingLanguage);
		Assert.Equal(0, ProductSettings.Project.ProjectObfuscationMode);

		// Later reads in this process do not upgrade again, and the next start does not either.
		ProductSettings.General.Priority = 5;
		Assert.Equal(5, ProductSettings.General.Priority);
		ProductSettings.General.Save();
		StartAfresh();
		Assert.Equal(5, ProductSettings.General.Priority);
	}

	[Fact]
	public void WithoutAnOlderVersionFileThereIsNoPreviousValue()
	{
		var property = General.GetInstance().Properties["Priority"];
		var context = new SettingsContext { [SettingsContextKeys.SettingsType] = typeof(General) };

		Assert.Null(new ProductSettingsProvider().GetPreviousVersion(context, property).PropertyValue);
		WriteSettings(VersionsFolder(), "0.9", "Traits", "<Priority>7</Priority>");
		Assert.Null(new ProductSettingsProvider().GetPreviousVersion(context, property).PropertyValue);
		Assert.False(context.ContainsKey(SettingsContextKeys.LoadPreviousVersion));

		Assert.Equal(0, ProductSettings.General.Priority);
	}

	[Fact]
	public void OneThreadAtATimeHoldsTheSettingsLock()
	{
		IConcurrentSettings settings = ProductSettings.Traits;
		Task other;
		using (settings.AcquireLock())
		{
			other = Task.Run(() => settings.Save(true));
			Assert.False(other.Wait(300));
		}
		Assert.True(other.Wait(5000));
	}

	[SettingsProvider(typeof(U3SettingsProvider))]
	sealed class DeviceSettings : ApplicationSettingsBase
	{
		[UserScopedSetting, DefaultSettingValue("")]
		public string Name { get => (string)this["Name"]; set => this["Name"] = value; }

		[UserScopedSetting, DefaultSettingValue("0"), SettingsManageability(SettingsManageability.Roaming)]
		public int Count { get => (int)this["Count"]; set => this["Count"] = value; }
	}

	[Fact]
	public void PortableSettingsKeepMachineValuesUnderTheMachineName()
	{
		var settings = new DeviceSettings { Name = "here", Count = 4 };
		settings.Save();

		var document = new XmlDocument();
		document.Load(Directory.GetFiles(Path.Combine(m_Folder, "U3_APP_DATA_PATH")).Single());
		Assert.Equal("here", document.SelectSingleNode("configuration/" + Environment.MachineName + "/Name")!.InnerText);
		Assert.Equal("4", document.SelectSingleNode("configuration/Count")!.InnerText);

		var again = new DeviceSettings();
		Assert.Equal(("here", 4), (again.Name, again.Count));
	}
}
