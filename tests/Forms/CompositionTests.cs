using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using Talrono.Components.G1206.Wizard;
using Xunit;

public class CompositionTests
{
	/// <summary>
	/// A wizard page that needs the report properties, which the program exports as ConfigSource4.
	/// </summary>
	sealed class ReportPage : Page
	{
		[Import]
		public ConfigSource4 Source;
	}

	[Fact]
	public void TheProgramsPartsFillTheImportsOfAWizardAndOfThePagesItShows()
	{
		using var parts = ProgramParts.CreateContainer();
		using var master = new Master();
		var page = new ReportPage();
		parts.SatisfyImportsOnce(master);
		master.SetSequence(page);
		master.Show();
		try
		{
			// The wizard was handed the program's container and composed its page with it; the
			// error report parts see the same properties.
			var source = parts.GetExportedValue<ConfigSource4>();
			Assert.Same(source, page.Source);
			var reporter = new AccessDeniedReporter();
			parts.SatisfyImportsOnce(reporter);
			source.GetProperties()[StringTable4.Get(-662464178)] = new System.Exception("outer", new System.IO.IOException("in use", unchecked((int)0x80070020)));
			Assert.Equal(StringTable4.Get(-662466383), reporter.GetAccessViolationMessage());
			Assert.Same(Talrono.Evsatia.NET.Deployment.ProductInformationService.Default, parts.GetExportedValue<Talrono.Evsatia.NET.Deployment.IProductInformationService>());
		}
		finally
		{
			master.Close();
		}
	}

	[Fact]
	public void AWizardThatWasNotComposedShowsItsPagesWithTheirImportsUnfilled()
	{
		using var master = new Master();
		var page = new ReportPage();
		master.SetSequence(page);
		master.Show();
		try
		{
			Assert.Same(page, master.CurrentPage);
			Assert.Null(page.Source);
		}
		finally
		{
			master.Close();
		}
	}

	[Fact]
	public void EveryImportOfTheProgramIsFilledByTheProgramsOwnParts()
	{
		using var parts = ProgramParts.CreateContainer();
		var members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		var unfilled = typeof(ProgramParts).Assembly.GetTypes()
			.Where(type => !type.IsAbstract && type.GetMembers(members).Any(member => member.IsDefined(typeof(ImportAttribute), true)))
			.SelectMany(type => AttributedModelServices.CreatePartDefinition(type, null).ImportDefinitions)
			.Where(import => !Filled(import))
			.Select(import => import.ToString());
		Assert.Empty(unfilled);

		bool Filled(ImportDefinition import)
		{
			try
			{
				parts.GetExports(import);
				return true;
			}
			catch (ImportCardinalityMismatchException)
			{
				return false;
			}
		}
	}
}
