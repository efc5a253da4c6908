using System;

namespace Talrono.FX.Console
{
	public static class ConsoleTraits
	{
		/// <summary>
		/// Colour is inhibited when the NO_COLOR environment variable is set to a value.
		/// </summary>
		public static bool IsColorInhibited => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("NO_COLOR"));
	}
}
