using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using Xunit;

public class ErrorReportTests
{
	[Fact]
	public void TheAccessDeniedReporterSpeaksOnlyOfADeniedFileInTheReportedChain()
	{
		using var container = new CompositionContainer(new TypeCatalog(typeof(ConfigSource4)));
		var reporter = new AccessDeniedReporter();
		container.SatisfyImportsOnce(reporter);
		var properties = container.GetExportedValue<ConfigSource4>().GetProperties();
		string key = StringTable4.Get(-662464178);

		properties[key] = new Exception("outer", new IOException("in use", unchecked((int)0x80070020)));
		Assert.Equal(StringTable4.Get(-662466383), reporter.GetAccessViolationMessage());

		properties[key] = new Exception("outer", new IOException("disk full", unchecked((int)0x80070070)));
		Assert.Null(reporter.GetAccessViolationMessage());

		properties[key] = new IOException("in use", unchecked((int)0x80070020));
		Assert.Null(reporter.GetAccessViolationMessage());
	}
}
