using System;
using System.Collections.Generic;
using System.Linq;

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
			["prerequisites"] = (program, args) => { Talrono.Evsatia.NET.Deployment.Prerequisites.ProductPrerequisites.Satisfy(args.Length == 0 ? Talrono.Evsatia.NET.Deployment.Prerequisites.ProductPrerequisitesOptions.AllPrerequisites : (Talrono.Evsatia.NET.Deployment.Prerequisites.ProductPrerequisitesOptions)Enum.Parse(typeof(Talrono.Evsatia.NET.Deployment.Prerequisites.ProductPrerequisitesOptions), string.Join(",", args), true)); return 0; },
			["update"] = (program, args) => { Talrono.Evsatia.NET.Updating.UpdateEngine.Instance.ForcedUpdateCheck = true; Talrono.Evsatia.NET.Updating.UpdateEngine.Instance.AtStart(SELVARIA.Deployment.Updating.UpdateEngineStartScope.CheckForUpdates); return 0; },
			["/checkforupdates-silent"] = (program, args) => { Talrono.Evsatia.NET.Updating.UpdateEngine.Instance.HostingEntry(); return 0; },
			["metadata"] = (program, arguments) => MetadataJob.Run(program.Output, arguments),
			["locate"] = (program, arguments) => LocateJob.Run(program.Output, arguments),
			["frameworks"] = (program, arguments) => FrameworksJob.Run(program.Output, arguments),
			["installer"] = (program, args) => { var installer = new Talrono.Evsatia.NET.Deployment.Installer.ProductInstaller(); foreach (var arg in args) { int i = arg.IndexOf('='); if (i <= 0) throw new ArgumentException("An installer parameter is NAME=VALUE: '" + arg + "'."); installer.Parameters[arg.Substring(0, i)] = arg.Substring(i + 1); } installer.Run(); return 0; },
			["lisp"] = (program, args) => { new Talrono.FX.Scripting.Lisp.LispRepl(new Talrono.FX.Scripting.Lisp.LispMachine(null) { Environment = new Talrono.FX.Scripting.Lisp.LispEnvironment() }) { InputReader = program.Input, OutputWriter = program.Output, ErrorWriter = program.Error }.Run(); return 0; },
			["licence"] = (program, arguments) => LicenceJob.Run(program.Output, arguments),
			["licenceserver"] = (program, arguments) => LicenceJob.Serve(program.Input, program.Output),
			["itemname"] = (program, arguments) => ItemNameJob.Run(program.Output, arguments),
			["report"] = (program, arguments) => { var reporter = new DiagnosticReporter(); reporter.SetOutput(program.Output); reporter.WriteReport(); return 0; },
		};

	public static IEnumerable<string> JobWords => Jobs.Keys;

	public static System.Globalization.CultureInfo GetCulture() => System.Globalization.CultureInfo.CurrentCulture; // the culture DiagnosticReporter reports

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
