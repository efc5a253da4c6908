using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SELVARIA.Deployment.Updating;
using Xunit;

public class UpdatingTests
{
	// The updater stand-in sits beside Security.exe and reads the feed its setting names.
	static readonly string Directory = Path.GetDirectoryName(typeof(UpdateEngineBase).Assembly.Location);
	static readonly string Feed = Path.Combine(Directory, "updates.xml");

	static void WriteFeed(string version) =>
		File.WriteAllText(Feed, "<updates><update version=\"0.1\" /><update version=\"" + version + "\" /></updates>");

	sealed class CatenaLogicEngine : SELVARIA.Deployment.Updating.Integration.CatenaLogicUpdater.UpdateEngine
	{
		protected override string GetUpdaterPath() => Path.Combine(Directory, "Updater.exe");
	}

	static UpdateCheckCompletedEventArgs Check(UpdateEngineBase engine)
	{
		UpdateCheckCompletedEventArgs completed = null;
		using var done = new ManualResetEventSlim();
		engine.UpdateCheckCompleted += (sender, e) => { completed = e; done.Set(); };
		engine.InProcUpdateCheck = true;
		engine.ForcedUpdateCheck = true;
		engine.CheckForUpdates();
		Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
		return completed;
	}

	[Fact]
	public void TheProductsUpdaterFindsANewerVersionAndThePromptOpens()
	{
		WriteFeed("99.0");
		try
		{
			Assert.True(Check(Talrono.Evsatia.NET.Updating.UpdateEngine.Instance).UpdateAvailable);

			Form prompt = null;
			for (int i = 0; i < 300 && prompt == null; i++, Thread.Sleep(100))
				prompt = Application.OpenForms.OfType<UpdatePromptForm>().FirstOrDefault();
			Assert.NotNull(prompt);
			prompt.Invoke(new Action(prompt.Close));
			Assert.True(Talrono.Evsatia.NET.Updating.UpdateEngine.Instance.UpdateAvailable);
		}
		finally
		{
			File.Delete(Feed);
		}
	}

	[Fact]
	public void NoNewerVersionInTheFeedIsNoUpdate()
	{
		WriteFeed(typeof(UpdateEngineBase).Assembly.GetName().Version.ToString());
		try
		{
			var engine = new CatenaLogicEngine();
			Assert.False(Check(engine).UpdateAvailable);
			Assert.False(engine.UpdateAvailable);
		}
		finally
		{
			File.Delete(Feed);
		}
	}
}
