using System;
using System.IO;
using System.Linq;
using Talrono.Evsatia.NET.Deployment;
using Xunit;

public class DeploymentTests
{
	[Fact]
	public void TheDeploymentServiceIsRootedAtTheProgramsFolder()
	{
		var service = ProductDeploymentService.Default;
		var programFolder = Path.GetDirectoryName(typeof(ProductDeploymentService).Assembly.Location);

		Assert.Equal(programFolder, service.DeploymentPath);
		Assert.Equal(ProductDeploymentKind.Installation, service.DeploymentKind);
		Assert.Same(service.RootSetupInstance, service.CurrentSetupInstance);
		Assert.Equal(service.DeploymentId, service.DeploymentId);
		// The four alias names resolve to their ".exe" form; other names stay as given.
		Assert.Equal(Path.Combine(programFolder, "tools", "__CommandShim__.exe"), service.RootSetupInstance.ResolvePath("tools/__CommandShim__"));
		Assert.Equal(Path.Combine(programFolder, "a.txt"), service.RootSetupInstance.ResolvePath("a.txt"));
		// No "content" folder with an x64 SDK of the system here, so there is no future path.
		Assert.Null(service.TryResolveFuturePath("a.txt"));
	}

	[Fact]
	public void TheInformationServiceGivesATidyVersion()
	{
		var information = ProductInformationService.Default;
		var version = typeof(ProductInformationService).Assembly.GetName().Version;

		Assert.Equal(version, information.Version);
		Assert.Equal(new Version(version.Major, version.Minor), information.SignificantVersion);
		Assert.Equal(information.IsPrereleaseVersion ? version.ToString(3) + " EAP" : version.ToString(2), information.TidyVersion);
	}

	[Fact]
	public void OnlyAnAssemblyWithTheProductsKeyPassesTheIntegrityCheck()
	{
		var integrity = ProductIntegrityService.Default;
		string text = Path.GetTempFileName();
		try
		{
			Assert.True(integrity.VerifyExecutable(typeof(ProductIntegrityService).Assembly.Location));
			Assert.False(integrity.VerifyExecutable(typeof(object).Assembly.Location));
			Assert.False(integrity.VerifyExecutable(text));
			Assert.Throws<ArgumentNullException>(() => integrity.VerifyExecutable(null));
		}
		finally
		{
			File.Delete(text);
		}
	}
}
