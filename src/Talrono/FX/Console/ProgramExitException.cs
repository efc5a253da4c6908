using System;

namespace Talrono.FX.Console
{
	/// <summary>
	/// Ends a console app's run with the given exit code.
	/// </summary>
	public sealed class ProgramExitException : Exception
	{
		public ProgramExitException(int exitCode)
		{
			ExitCode = exitCode;
		}

		public int ExitCode { get; }
	}
}
