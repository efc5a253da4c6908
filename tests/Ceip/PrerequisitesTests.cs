using System;
using System.IO;
using Talrono.Evsatia.NET.Deployment.Prerequisites;
using Xunit;

public class PrerequisitesTests
{
	static (int ExitCode, string Error) Start(params string[] args)
	{
		var error = new StringWriter();
		using var program = new Program();
		program.SetOutput(new StringWriter());
		program.SetError(error);
		program.SetArguments(args);
		program.Run();
		return (program.ExitCode, error.ToString());
	}

	[Fact]
	public void TheJobReportsTheUnmetPrerequisite()
	{
		// Here (Linux under Mono) the OS and the runtime are not supported for internal execution.
		var os = Start("prerequisites", "OS");
		Assert.Equal(1, os.ExitCode);
		Assert.Contains("operating system is not supported", os.Error);

		var runtime = Start("prerequisites", "Runtime");
		Assert.Equal(1, runtime.ExitCode);
		Assert.Contains("Mono", runtime.Error);
	}

	[Fact]
	public void AnExternalHostSkipsTheRuntimeAndProcessWideChecks()
	{
		ProductPrerequisites.Satisfy(ProductPrerequisitesOptions.Runtime | ProductPrerequisitesOptions.Network | ProductPrerequisitesOptions.Process | ProductPrerequisitesOptions.External);
		Assert.Throws<PlatformNotSupportedException>(() => ProductPrerequisites.Satisfy(ProductPrerequisitesOptions.OS | ProductPrerequisitesOptions.External));
	}
}
