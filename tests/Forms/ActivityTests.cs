using System;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class ActivityTests
{
	[Fact]
	public void TheAggregatorReportsEachOperationOnceWithItsRunsThenStartsAfresh()
	{
		using var container = new CompositionContainer(new TypeCatalog(typeof(ActivityAggregator)));
		var aggregator = container.GetExportedValue<IStartable>();
		var written = new StringWriter();
		var listener = new TextWriterTraceListener(written);
		Trace.Listeners.Add(listener);
		try
		{
			using (var source = new ActivitySource("tests." + Guid.NewGuid().ToString("N")))
			{
				source.StartActivity("load")?.Dispose();
				source.StartActivity("load")?.Dispose();
				source.StartActivity("save")?.Dispose();
			}
			aggregator.Start();
			listener.Flush();
			string first = written.ToString();
			Assert.Equal(2, first.Split(new[] { StringTable4.GetString(-662114977) }, StringSplitOptions.None).Length - 1);

			aggregator.Start();
			listener.Flush();
			Assert.Equal(first, written.ToString());
		}
		finally
		{
			Trace.Listeners.Remove(listener);
		}
	}
}
