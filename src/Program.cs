using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Talrono.Evsatia.NET.Deployment.Installer;
using Talrono.Evsatia.NET.Deployment.Prerequisites;
using Talrono.Evsatia.NET.Updating;
using Talrono.FX.Scripting.Lisp;
using UpdateEngineStartScope = SELVARIA.Deployment.Updating.UpdateEngineStartScope;

/// <summary>
/// The program's start: the first argument is the word of a job, and the rest are handed to the
/// class that does that job. With no argument it prints the usage.
/// </summary>
sealed class Program : ConsoleColorWriter
{
	[STAThread]
	static int Main(string[] args)
	{
		using var program = new Program();
		program.SetArguments(args);
		program.Run();
		return program.ExitCode;
	}

	/// <summary>
	/// The jobs by their word; each takes the program and the arguments after the word and
	/// returns the exit code.
	/// </summary>
	static readonly Dictionary<string, Func<Program, string[], int>> Jobs =
		new Dictionary<string, Func<Program, string[], int>>(StringComparer.OrdinalIgnoreCase)
		{
			["prerequisites"] = (program, arguments) =>
			{
				var options = ProductPrerequisitesOptions.AllPrerequisites;
				if (arguments.Length != 0)
					options = (ProductPrerequisitesOptions)Enum.Parse(
						typeof(ProductPrerequisitesOptions), string.Join(",", arguments), true);
				ProductPrerequisites.Satisfy(options);
				return 0;
			},
			["update"] = (program, arguments) =>
			{
				UpdateEngine.Instance.ForcedUpdateCheck = true;
				UpdateEngine.Instance.AtStart(UpdateEngineStartScope.CheckForUpdates);
				return 0;
			},
			["/checkforupdates-silent"] = (program, arguments) =>
			{
				UpdateEngine.Instance.HostingEntry();
				return 0;
			},
			["metadata"] = (program, arguments) => MetadataJob.Run(program.Output, arguments),
			["locate"] = (program, arguments) => LocateJob.Run(program.Output, arguments),
			["frameworks"] = (program, arguments) => FrameworksJob.Run(program.Output, arguments),
			["installer"] = (program, arguments) =>
			{
				var installer = new ProductInstaller();
				foreach (string argument in arguments)
				{
					int i = argument.IndexOf('=');
					if (i <= 0)
						throw new ArgumentException("An installer parameter is NAME=VALUE: '" + argument + "'.");
					installer.Parameters[argument.Substring(0, i)] = argument.Substring(i + 1);
				}
				installer.Run();
				return 0;
			},
			["lisp"] = (program, arguments) =>
			{
				var machine = new LispMachine(null) { Environment = new LispEnvironment() };
				var repl = new LispRepl(machine)
				{
					InputReader = program.Input,
					OutputWriter = program.Output,
					ErrorWriter = program.Error,
				};
				repl.Run();
				return 0;
			},
			["license"] = (program, arguments) => LicenseJob.Run(program.Output, arguments),
			["licenseserver"] = (program, arguments) => LicenseJob.Serve(program.Input, program.Output),
			["itemname"] = (program, arguments) => ItemNameJob.Run(program.Output, arguments),
			["report"] = (program, arguments) =>
			{
				var reporter = new DiagnosticReporter();
				reporter.SetOutput(program.Output);
				reporter.WriteReport();
				return 0;
			},
		};

	public static IEnumerable<string> JobWords => Jobs.Keys;

	public static CultureInfo GetCulture() => CultureInfo.CurrentCulture; // the culture DiagnosticReporter reports

	protected override void RunCore()
	{
		if (Arguments.Count == 0)
		{
			SetExitCode(ResponseFileReader.RunArguments(Arguments));
			return;
		}

		string[] arguments = ResponseFileReader.SplitArguments(Arguments).ToArray();
		// Each job word is a verb that takes every argument after it as its values.
		var verbs = new TreeNode7();
		foreach (string jobWord in JobWords)
			verbs.Add(new NameFilter2(new OptionTraits(0, int.MaxValue, verb: true, terminal: true), null, jobWord));
		MatchOptions word = new CommandLineParser { Resolver = verbs }.Parse(arguments).Items.FirstOrDefault();
		if (word?.Pattern == null || !Jobs.TryGetValue(word.Pattern, out var job))
			throw new ArgumentException("Unknown job '" + arguments[0] + "'. Jobs: " + string.Join(", ", JobWords) + ".");

		SetExitCode(job(this, word.GetIncludes().ToArray()));
	}
}
