using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Talrono.Evsatia.NET.Ceip;
using Talrono.Evsatia.NET.Deployment;
using Xunit;

public class InstallerTests
{
	public InstallerTests() => ScratchRegistry.Use();

	static (int ExitCode, string Error) Start(params string[] args)
	{
		var output = new StringWriter();
		var error = new StringWriter();
		using var program = new Program();
		program.SetOutput(output);
		program.SetError(error);
		program.SetArguments(args);
		program.Run();
		return (program.ExitCode, error.ToString());
	}

	static readonly string Trace = Path.Combine(Path.GetTempPath(), "Evsatia.NET Deployment", "Trace", "Installer.log");

	[Fact]
	public void InstallingPerComponentRegistersTheProductWithTheInstalledComponentsAndUninstallingRemovesIt()
	{
		var component = new RuntimeInstallation(ComponentState.V2020, ExecutionState.U0);
		var keyPath = component.GetInstallPath() + TextTable.jt(1291583923) + @"\Evsatia.NET";
		var installationPath = ProductDeploymentService.Default.RootSetupInstance.InstallationPath;
		Registry.LocalMachine.CreateSubKey(component.GetInstallPath()).Dispose();
		try
		{
			Assert.Equal((0, ""), Start("installer", "Verb=Install"));
			using (var key = Registry.LocalMachine.OpenSubKey(keyPath))
			{
				Assert.Equal(Path.Combine(installationPath, "Evsatia.NET.Setup.exe"), key.GetValue(TextTable.jt(1291583858)));
				Assert.Equal(installationPath, key.GetValue(TextTable.jt(1291583844)));
			}
			Assert.False(CeipService.Started);

			Assert.Equal((0, ""), Start("installer", "Verb=Uninstall"));
			Assert.Null(Registry.LocalMachine.OpenSubKey(keyPath));
		}
		finally
		{
			Registry.LocalMachine.DeleteSubKeyTree(component.GetInstallPath().Split('\\')[0], false);
		}
	}

	[Fact]
	public void EveryVerbAndScopeRunsAndIsTracedWhileAnUnknownVerbFails()
	{
		foreach (var args in new[] { new[] { "Verb=Install", "Scope=Machine" }, new[] { "Verb=Uninstall", "Scope=Machine" }, new[] { "Verb=Upgrade" }, new[] { "Verb=Rollback" } })
			Assert.Equal((0, ""), Start(new[] { "installer" }.Concat(args).ToArray()));

		var trace = File.ReadAllText(Trace);
		Assert.Contains("Upgrade <DEFAULT>", trace);
		Assert.Contains("Rollback <DEFAULT>", trace);
		// Per machine, the package parameters are required; their absence is traced, not fatal.
		Assert.Contains("ProductMsiHash parameter is not specified.", trace);
		Assert.Contains("ProductMsiPackageCode parameter is not specified.", trace);

		var unknown = Start("installer", "Verb=Repair");
		Assert.Equal(1, unknown.ExitCode);
		Assert.Contains("Unknown action.", unknown.Error);
		Assert.Equal(1, Start("installer", "Verb").ExitCode);
	}
}
