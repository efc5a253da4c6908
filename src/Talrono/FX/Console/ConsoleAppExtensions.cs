using System.IO;
using Talrono.FX.AppModel;

namespace Talrono.FX.Console
{
	static class ConsoleAppExtensions
	{
		public static TextWriter GetOutputWriter(this ConsoleAppBase app) => app.Output;

		public static TextWriter GetErrorWriter(this ConsoleAppBase app) => app.Error;

		public static IAppInformation GetAppInformation(this ConsoleAppBase app) => app.AppInformation;
	}
}
