using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Talrono.Components.G1206.ErrorVisualization;
using Talrono.Components.G1206.Wizard;
using Talrono.Components.G1206.Wizard.BuildingBlocks;
using Xunit;

public class WizardTests
{
	/// <summary>
	/// A page that says what will be done and supplies the action that does it.
	/// </summary>
	sealed class ChoicePage : Page, IConfirmationDescriptionsSupplier, IActionsSupplier, IAction, IActionExecutionPrioritySupplier
	{
		public readonly List<double> Reported = new List<double>();
		public Exception Failure;
		public string[] ConfirmationDescriptions => new[] { "Copy the files" };
		public IAction[] Actions => new IAction[] { new Later(this), this };
		public string Description => "Copying";
		public int ActionExecutionPriority => 0;

		public void Perform(IActionProgressNotification p)
		{
			if (Failure != null)
				throw Failure;
			p.Progress = 0.5;
			Reported.Add(p.Progress);
		}

		sealed class Later : IAction, IActionExecutionPrioritySupplier
		{
			readonly ChoicePage _page;
			public Later(ChoicePage page) => _page = page;
			public string Description => "Cleaning up";
			public int ActionExecutionPriority => 1;
			public void Perform(IActionProgressNotification p) => _page.Reported.Add(-1);
		}
	}

	[Fact]
	public void AMasterWithTwoPagesGoesForwardAndBackAndFinishesByRunningTheActions()
	{
		using var master = new Master();
		var choice = new ChoicePage { PageTitle = "Choice" };
		var confirmation = new ConfirmationPage { PageTitle = "Confirmation", Finished = true };
		master.SetSequence(choice, confirmation);
		master.Show();
		try
		{
			Assert.Same(choice, master.CurrentPage);
			Assert.False(master.BackEnabled);
			// The sequence was set before the form loaded; the Next button keeps its text.
			var next = (Button)typeof(Master).GetField("WizardNextButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(master);
			Assert.NotEqual("", next.Text);
			master.MoveNext();
			Assert.Same(confirmation, master.CurrentPage);
			master.MoveBack();
			Assert.Same(choice, master.CurrentPage);
			master.MoveNext();
			Assert.Contains("Copy the files", confirmation.Controls[0].Text);

			master.MakeFinish();

			// The prioritised action runs after the other one; the master is closed with OK.
			Assert.Equal(new[] { 0.5, -1 }, choice.Reported);
			Assert.Equal(DialogResult.OK, master.DialogResult);
			Assert.False(master.Visible);
		}
		finally
		{
			master.Close();
		}
	}

	[Fact]
	public void AFailedActionKeepsTheWizardOnTheConfirmationPage()
	{
		using var master = new Master { AllowClose = AllowClose.AlwaysAllow };
		var choice = new ChoicePage { Failure = new InvalidOperationException("disk full") };
		var confirmation = new ConfirmationPage { Finished = true };
		master.SetSequence(choice, confirmation);
		master.Show();
		try
		{
			master.MoveNext();
			master.MakeFinish();
			Assert.True(master.Visible);
			Assert.Same(confirmation, master.CurrentPage);
			var shown = confirmation.Controls.OfType<ExceptionControl>().Single();
			Assert.True(shown.Visible);
			Assert.Equal("disk full", shown.Exception.Message);
		}
		finally
		{
			master.Close();
		}
	}
}
