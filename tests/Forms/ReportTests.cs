using System;
using System.IO;
using Xunit;

public class ReportTests
{
	[Fact]
	public void TheReportJobWritesOneLinePerItemAndTheServicePackOnlyWhenThereIsOne()
	{
		var output = new StringWriter();
		using var program = new Program();
		program.SetOutput(output);
		program.SetArguments(new[] { "report" });
		program.Run();

		Assert.Equal(0, program.ExitCode);
		string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(string.IsNullOrEmpty(Environment.OSVersion.ServicePack) ? 8 : 9, lines.Length);
		Assert.Equal(StringTable4.GetString(-662163074), lines[0]);
	}
}
