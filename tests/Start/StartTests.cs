using System;
using System.IO;
using System.Linq;
using Xunit;

public class StartTests
{
	internal static (int ExitCode, string Output, string Error) Start(params string[] args)
	{
		var output = new StringWriter();
		var error = new StringWriter();
		var standardOutput = Console.Out;
		Console.SetOut(output);
		try
		{
			using var program = new Program();
			program.SetOutput(output);
			program.SetError(error);
			program.SetArguments(args);
			program.Run();
			return (program.ExitCode, output.ToString(), error.ToString());
		}
		finally
		{
			Console.SetOut(standardOutput);
		}
	}

	[Fact]
	public void NoArgumentPrintsTheUsageAndFails()
	{
		var result = Start();
		Assert.Equal(1, result.ExitCode);
		Assert.Equal(StringTable2.Get(1681039303), result.Output.Trim());
	}

	[Fact]
	public void AnUnknownWordIsAFailureWrittenToTheErrorStream()
	{
		var result = Start("no-such-job");
		Assert.Equal(1, result.ExitCode);
		Assert.Contains("no-such-job", result.Error);
	}

	[Fact]
	public void TheWordAndItsArgumentsAreParsedByCommandLineParser()
	{
		// "prereq" stands for the word prerequisites; its argument asks for the runtime check,
		// which refuses Mono.
		var result = Start("prereq", "Runtime");
		Assert.Equal(1, result.ExitCode);
		Assert.Contains("Mono", result.Error);
	}

	[Fact]
	public void ABadOptionIsAFailureWrittenToTheErrorStream()
	{
		var result = Start("--no-such-option");
		Assert.Equal(1, result.ExitCode);
		Assert.Contains("--no-such-option: unknown option.", result.Error);
	}

	[Fact]
	public void AResponseFileStandsForTheArgumentsWrittenInIt()
	{
		string path = Path.GetTempFileName();
		try
		{
			File.WriteAllLines(path, new[] { "# a comment", "", "first \"second word\"", "third" });
			var arguments = ResponseFileReader.SplitArguments(new[] { "zero", "@" + path }).ToArray();
			Assert.Equal(new[] { "zero", "first", "second word", "third" }, arguments);
		}
		finally
		{
			File.Delete(path);
		}
	}
}
