// Stand-in for the updater programs that the update engines start: wyUpdate (checked with
// "/startUpCheckOnly"), the CatenaLogic updater ("/CHECKONLY") and the product's own updater
// (wyUpdate's arguments and "/info:..."). Those programs can't be had; this one answers from a
// local update feed file that its setting "UpdateFeed" points at:
//
//     <updates><update version="2.1.0.0" /></updates>
//
// A check exits with 2 when the feed holds a version newer than the installed product's assembly
// version (setting "Product"), with 0 when not, and with 3 when the feed can't be read. Any other
// run (the engines' visible update run) writes the version it would install and exits.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

static class UpdaterStandIn
{
	const int NoUpdate = 0, UpdateFound = 2, FeedError = 3;

	static int Main(string[] args)
	{
		string directory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
		string feedPath = Path.Combine(directory, ConfigurationManager.AppSettings["UpdateFeed"] ?? "updates.xml");
		string productPath = Path.Combine(directory, ConfigurationManager.AppSettings["Product"] ?? "Security.exe");

		Version available;
		try
		{
			available = XDocument.Load(feedPath).Descendants("update")
				.Select(update => Version.Parse((string)update.Attribute("version")))
				.DefaultIfEmpty(new Version(0, 0))
				.Max();
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("Can't read the update feed {0}: {1}", feedPath, e.Message);
			return FeedError;
		}

		Version installed = AssemblyName.GetAssemblyName(productPath).Version;
		bool newer = available > installed;

		bool check = args.Any(arg => arg.Equals("/CHECKONLY", StringComparison.OrdinalIgnoreCase) || arg.Equals("/startUpCheckOnly", StringComparison.OrdinalIgnoreCase));
		if (check)
			return newer ? UpdateFound : NoUpdate;

		Console.WriteLine(newer ? "Version {0} is available (installed: {1})." : "Version {1} is up to date.", available, installed);
		return NoUpdate;
	}
}
