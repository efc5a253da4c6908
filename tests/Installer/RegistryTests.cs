using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

public class RegistryTests : IDisposable
{
	public RegistryTests() => ScratchRegistry.Use();

	// The keys of the installations and of the product are removed after each test.
	public void Dispose()
	{
		foreach (var component in new[] { ComponentState.V2020, ComponentState.V2021, ComponentState.V9 })
		{
			foreach (var kind in new[] { ExecutionState.U0, ExecutionState.U3, ExecutionState.U5 })
				Registry.LocalMachine.DeleteSubKeyTree(new RuntimeInstallation(component, kind).GetInstallPath().Split('\\')[0], false);
		}
		Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Talrono", false);
	}

	[Fact]
	public void TheInstallerAddsAndRemovesEntriesUnderAnExistingInstallation()
	{
		var installation = new RuntimeInstallation(ComponentState.V2020, ExecutionState.U0);
		var installer = installation.GetFinder();
		Assert.Throws<Exception>(() => installer.Register("entry", "value"));

		Registry.LocalMachine.CreateSubKey(installation.GetInstallPath() + @"\CurrentVersion\Uninstall").Dispose();
		installer.Register("entry", "value");
		using (var key = Registry.LocalMachine.OpenSubKey(installation.GetInstallPath() + @"\entry"))
			Assert.Equal("value", key.GetValue(null));

		Assert.True(installer.Unregister("entry"));
		Assert.False(installer.Unregister("entry"));
		Assert.Throws<ArgumentException>(() => installer.Unregister(""));
	}

	[Fact]
	public void TheKeyManagerWritesAComponentsValuesAndDeletesThem()
	{
		var installation = new RuntimeInstallation(ComponentState.V2021, ExecutionState.U3);
		var manager = installation.GetProbe();
		Assert.Throws<Exception>(() => manager.CreateKeyWithValues("component", "second", "first", null, RegistryCode.None));

		Registry.LocalMachine.CreateSubKey(installation.GetInstallPath()).Dispose();
		manager.CreateKeyWithValues("component", "second", "first", null, RegistryCode.None);
		using (var key = Registry.LocalMachine.OpenSubKey(installation.GetInstallPath() + TextTable.jt(1291583923) + @"\component"))
		{
			Assert.Equal("first", key.GetValue(TextTable.jt(1291583744)));
			Assert.Equal("second", key.GetValue(TextTable.jt(1291583858)));
			Assert.Equal("", key.GetValue(TextTable.jt(1291583844)));
		}

		Assert.True(manager.DeleteKey("component"));
		Assert.False(manager.DeleteKey("component"));
	}

	[Fact]
	public void TheWriterSetsAndDeletesTheProductsKeys()
	{
		var writer = new RegistryLocator(RegistryTarget.Default).GetAccessor();

		writer.WriteDefaultValue("service", "folder");
		using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Talrono\Evsatia.NET\service"))
			Assert.Equal("folder", key.GetValue(null));

		Assert.True(writer.DeleteKey("service"));
		Assert.False(writer.DeleteKey("service"));
	}

	[Fact]
	public void AnInstallationCountsOnlyWithAnExistingFolderInTheRegistry()
	{
		var installation = new RuntimeInstallation(ComponentState.V9, ExecutionState.U5);
		Assert.False(installation.IsInstalledInRegistry());

		using (var key = Registry.LocalMachine.CreateSubKey(installation.GetInstallPath() + TextTable.GetString(1291583634)))
		{
			key.SetValue("InstallationDirectory", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
			Assert.False(installation.IsInstalledInRegistry());
			key.SetValue("InstallationDirectory", Path.GetTempPath());
		}
		Assert.True(installation.IsInstalledInRegistry());
	}
}
