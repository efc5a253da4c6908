using System;
using System.Collections;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using Talrono.Evsatia.NET.Ceip;
using Talrono.Evsatia.NET.Ceip.Serialization;
using Xunit;

public class CeipTests
{
	static T[] OpenForms<T>()
	{
		// The forms live on another thread, which may change the list while it is read.
		for (;;)
		{
			try { return Application.OpenForms.OfType<T>().ToArray(); }
			catch (InvalidOperationException) { Thread.Sleep(10); }
		}
	}

	[Fact]
	public void TheOptionsUIOpensOneOptInFormAtATime()
	{
		int started = 0, stopped = 0;
		EventHandler onStarted = (sender, e) => started++, onStopped = (sender, e) => stopped++;
		CeipService.UIStarted += onStarted;
		CeipService.UIStopped += onStopped;
		try
		{
			var ui = new Thread(() => CeipService.ShowCustomerFeedbackOptionsUI(true));
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();

			CeipOptInForm form = null;
			for (int i = 0; i < 300 && (form == null || !form.IsHandleCreated); i++, Thread.Sleep(100))
				form = OpenForms<CeipOptInForm>().FirstOrDefault();
			Assert.NotNull(form);
			Assert.True(ApplicationHost.IsRunning());

			// A second request while the form is open brings that form forward instead.
			var second = new Thread(() => ApplicationHost.GetInstance().SetState(true, false));
			second.Start();
			Assert.True(second.Join(TimeSpan.FromSeconds(10)));
			Assert.Single(OpenForms<CeipOptInForm>());

			form.Invoke(new Action(form.Close));
			Assert.True(ui.Join(TimeSpan.FromSeconds(10)));
			Assert.False(ApplicationHost.IsRunning());
			Assert.Equal((1, 1), (started, stopped));
		}
		finally
		{
			CeipService.UIStarted -= onStarted;
			CeipService.UIStopped -= onStopped;
		}
	}

	[Fact]
	public void ACallerThatTheServiceDoesNotAcceptStartsNoSession()
	{
		// The service accepts only callers whose key matches its hidden values; the stand-in
		// string table matches none, so nothing is recorded.
		CeipService.Start();
		Assert.False(CeipService.Started);
		CeipService.TrackEvent("action", "category");
		CeipService.Stop();
	}

	[Fact]
	public void EventDataIsFlattenedAndReadBackThroughTheConverters()
	{
		var data = CeipSerialization.ToHashtable(new { Name = "x", Version = new Version(1, 2), Missing = (string)null, Nested = new { Count = 3 }, Day = DayOfWeek.Monday });
		Assert.Equal(new[] { "Day", "Name", "Nested", "Version" }, data.Keys.Cast<string>().OrderBy(k => k));
		Assert.Equal(3, ((Hashtable)data["Nested"])["Count"]);
		Assert.Equal(DayOfWeek.Monday, data["Day"]);

		var json = JsonSerializer.Serialize(new Hashtable { ["a"] = 1, ["b"] = new Hashtable { ["c"] = "d" } }, CeipSerialization.JsonSerializerOptions);
		var back = JsonSerializer.Deserialize<Hashtable>(json, CeipSerialization.JsonSerializerOptions);
		Assert.Equal(1, back["a"]);
		Assert.Equal("d", ((Hashtable)back["b"])["c"]);
		Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<Hashtable>("[1]", CeipSerialization.JsonSerializerOptions));
	}
}
