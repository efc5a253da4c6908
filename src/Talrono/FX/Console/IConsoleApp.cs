using System.Collections.Generic;
using System.IO;
using Talrono.FX.AppModel;

namespace Talrono.FX.Console
{
	/// <summary>
	/// A console app: its arguments, its streams and its exit code.
	/// </summary>
	interface IConsoleApp
	{
		IReadOnlyList<string> Arguments { get; }

		IAppInformation AppInformation { get; }

		TextReader Input { get; }

		TextWriter Output { get; }

		TextWriter Error { get; }

		int ExitCode { get; }

		void Run();
	}
}
